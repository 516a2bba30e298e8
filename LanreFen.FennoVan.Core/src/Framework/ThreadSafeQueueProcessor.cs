using System;
using System.Collections.Generic;
using System.Threading;
using Common.Logging;
using LanreFen.FennoVan.Core.Interfaces;

namespace LanreFen.FennoVan.Core.Framework
{
	/// <summary>
	/// Thread-safe queue destaging class. This class handles queuing, and destaging through ThreadSafeQueue and ThreadSafeQueueConsumer.
	/// This class abstracts away all details relating to the queue and destaging. Each queue processor is associated to a single queue.
	/// </summary>
	/// <typeparam name="T">Message type that this processor will process.</typeparam>
	public abstract class ThreadSafeQueueProcessor<T> : IQueueProcessor<T>, IDisposable
	{
		private bool _wasDisposed;

		private readonly ThreadSafeQueueConsumer<T> _queueConsumer;

		protected ThreadSafeQueueProcessor(IThreadSafeQueue<T> queueToProcess, ILog logger, ThreadPriority priority, bool backgroundThread = true)
		{
			Logger = logger;
			QueueToProcess = queueToProcess;

			// Passes this as the processor, so ProcessData can be called on the worker thread
			// before a derived constructor has finished.
			_queueConsumer = new ThreadSafeQueueConsumer<T>(queueToProcess, this, logger, priority, backgroundThread);
		}

		protected ILog Logger { get; }

		public IThreadSafeQueue<T> QueueToProcess { get; }

		public int ManagedThreadId => _queueConsumer.ManagedThreadId;


		/// <summary>
		/// Runs on the consumer thread, not the caller's; data may be empty.
		/// </summary>
		public abstract void ProcessData(List<T> data);



		/// <summary>
		/// Force the consumer to consume the Queue.
		/// 
		/// Note: This method will cause the called method to wait until the Queue is Consumed.
		/// </summary>
		public void ForceConsumption()
		{
			_queueConsumer.ForceConsumption();
		}

		public virtual void Dispose()
		{
			// Guards against disposing the consumer twice when Dispose is called again or from
			// several threads.
			lock (this)
			{
				if (_wasDisposed == true)
					return;

				_wasDisposed = true;
			}

			_queueConsumer.Dispose();

			Logger.Info(f => f("Disposing of " + QueueToProcess.Name + ", consumer, and processor"));
		}
	}
}
