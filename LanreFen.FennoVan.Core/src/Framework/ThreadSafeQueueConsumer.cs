using System;
using System.Collections.Generic;
using System.Threading;
using Common.Logging;
using LanreFen.FennoVan.Core.Interfaces;

namespace LanreFen.FennoVan.Core.Framework
{
	/// <summary>
	/// Queue Consumer that manages a thread reference. This class uses the ThreadSafeQueue class and an associated IQueueProcessor.
	/// The IQueueProcessor classes must implement the ProcessData method.
	/// 
	/// Usage Example Code:
	/// 
	/// ProcessData(List&lt;T&gt; data){ foreach(var d in data){ ... } }
	/// 
	/// Note: This class is automatically used when using the ThreadSafeQueueProcessor class. It
	/// is usually not necessary to use this class explicitly.
	/// </summary>
	public sealed class ThreadSafeQueueConsumer<T> : IDisposable
	{
		/// <summary>
		/// Event to end the processing thread.
		/// </summary>
		private readonly ManualResetEventSlim _killThreadEvent = new ManualResetEventSlim(false);

		/// <summary>
		/// Event to await on, ForceConsumption(). 
		/// Contended forced consumers will not await the wait handle until their call is contended.
		/// </summary>
		private readonly ManualResetEventSlim _awaitForcedConsumptionEvent = new ManualResetEventSlim(true);


		private readonly IQueueProcessor<T> _processor;
		private readonly IThreadSafeQueue<T> _queue;
		private readonly ILog _logger;

		/// <summary>
		/// Reference to the Queue Consumers thread. 
		/// </summary>
		private Thread _processQueueThread;

		private bool _wasDisposed;

		/// <summary>
		/// Count of ForceConsumption requests, guarded by lock (this).
		/// </summary>
		private long _forceRequests;


		/// <param name="queue">Queue from which the processor will process</param>
		/// <param name="processor">The processor</param>
		/// <param name="logger">Logger to use for the consumer and processor</param>
		/// <param name="priority">Thread priority that the consumer should be processed at.</param>
		/// <param name="backgroundThread">If true, the processor will operate within a non-critical background thread.  If set to false, the thread may block the application (as it aren't process when processing)</param>
		public ThreadSafeQueueConsumer(IThreadSafeQueue<T> queue, IQueueProcessor<T> processor, ILog logger, ThreadPriority priority, bool backgroundThread = true)
		{
			_queue = queue;
			_processor = processor;
			_logger = logger;
			
			StartThread(priority, backgroundThread);
		}

		public int ManagedThreadId => _processQueueThread?.ManagedThreadId ?? -1;


		/// <summary>
		/// Forces the consumer to consume the Queue.
		/// 
		/// Note: This method will cause the calling thread to wait (blocking) until the Queue is Consumed.
		/// </summary>
		public void ForceConsumption()
		{
			// We need to block other threads who call this, as We don't want to return a true after they send the reset event prematurely.  The lock does just that, however if
			// they are blocked...then the blocked thread will not wait for the expected set in AwaitForProcessorOnce as it will already be set.
			lock (this)
			{
				// Reset before signalling the queue, so the consumer's next Set after this point
				// releases the waiting caller.
				_awaitForcedConsumptionEvent.Reset();
				_forceRequests++;
				_queue.ForceConsumption();
			}

			// Waits outside the lock so the consumer thread can take the lock in its finally block
			// to Set the event.
			_awaitForcedConsumptionEvent.Wait();
		}

		public void Dispose()
		{
			lock (this)
			{
				if (_wasDisposed == true)
					return;

				_wasDisposed = true;
			}

			EndThread();
		}

		private void StartThread(ThreadPriority priority, bool bBackgroundThread)
		{
			_processQueueThread = new Thread(ProcessQueueThread)
			{
				IsBackground = bBackgroundThread,
				Priority = priority,
				Name = _queue.Name + " Processing Thread"
			};

			_logger.Info(f => f($"Starting Consumer thread for Q {_queue.Name}, background = {bBackgroundThread}, priority = {priority}"));

			_processQueueThread.Start();
		}
		
		private void ProcessQueueThread()
		{
			var events = new [] { _killThreadEvent.WaitHandle, _queue.Waiter };

			// WaitAny returns 0 for the kill event, which ends the loop; index 1 is the queue's
			// waiter. Both signalled returns the lowest index, so killing wins.
			while( WaitHandle.WaitAny(events) == 1 )
			{
				long requestsSeen = -1;
				try
				{
					List<T> data;
					// Counted together with the dequeue, so a request counted here has its items
					// in this batch, and a later one wakes the queue for another pass.
					lock (this)
					{
						requestsSeen = _forceRequests;
						data = _queue.DequeueAll();
					}
					// The processor may receive an empty list after a forced consumption.
					_processor.ProcessData(data);
				}
				catch(Exception e)
				{
					// Exceptions are logged and the loop continues, so one failed batch does not
					// stop the thread.
					_logger.Error("Error in queue processor", e);
				}
				finally
				{
					// Runs even after a failure, so a caller blocked in ForceConsumption is always
					// released after a pass that began after its request.
					lock (this)
					{
						if (_awaitForcedConsumptionEvent.IsSet == false && requestsSeen == _forceRequests)
							_awaitForcedConsumptionEvent.Set();
					}
				}
			}

		}
		

		/// <summary>
		/// End the thread.  This method blocks the calling thread (joined with the thread to end) for a total
		/// time of 3000ms (3 seconds).
		/// </summary>
		private void EndThread()
		{
			_logger.Info(f => f("Called EndThread for Q: " + _queue.Name));

			if (_processQueueThread == null)
				return;

			_killThreadEvent.Set();

			// Waits at most 3000 ms; on timeout the thread keeps running and only an error is
			// logged.
			if (_processQueueThread.Join(3000) == true)
				return;

			_logger.Error(f => f("TIMEOUT joining on Q: " + _queue.Name));
		}
	}
}
