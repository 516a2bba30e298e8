using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Logging;

namespace LanreFen.FennoVan.Core.Framework
{
	/// <summary>
	/// Thread-safe strongly typed queue with FIFO access.
	/// </summary>
	/// <typeparam name="T">Data to be queued</typeparam>
	public class ThreadSafeQueue<T> : Interfaces.IThreadSafeQueue<T>
	{
		private List<T> _queue = new List<T>();

		private readonly object _queueLock = new object();
		private readonly ManualResetEventSlim _resetEvent = new ManualResetEventSlim(false);


		public ThreadSafeQueue(string name, ILog logger)
		{
			Name = name;
			logger.Info(f => f("Created queue " + name));
		}
		
		/// <summary>
		/// Used for labeling the future processing thread, and may be used in debugging.
		/// </summary>
		public string Name { get; set; }


		public WaitHandle Waiter => _resetEvent.WaitHandle;


		/// <summary>
		/// Gets if the queue is empty
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				lock (_queueLock)
					return _queue.Any() == false;
			}
		}

		/// <summary>
		/// Queue a single item for future processing.
		/// 
		/// Note: Enqueuing for arrays is not an optimized as object pooling.
		/// To support object pooling, this class would have to have an overridable method EnqueueBulk.
		/// </summary>
		public void Enqueue(T task)
		{
			// Null items are dropped silently, so consumers never see null entries.
			if (ReferenceEquals(task, null))
				return;

			lock (_queueLock)
			{
				_queue.Add(task);
				// Signalling inside the lock keeps the event in step with the list contents
				// against a concurrent DequeueAll.
				_resetEvent.Set();
			}
		}

		public void Enqueue(IEnumerable<T> tasks)
		{
			// A null sequence is ignored; an empty one still signals the consumer, which then
			// receives an empty list.
			if (tasks == null)
				return;

			lock (_queueLock)
			{
				_queue.AddRange(tasks);
				_resetEvent.Set();
			}

		}

		public bool Any() { lock (_queueLock) {  return _queue.Any(); } }


		/// <summary>
		/// The standard way to dequeue is provided within this class for a reason.
		/// This Dequeue gets all available items, however, most other implementations provide for PEEK or take on object at a time.
		/// 
		/// Note that object pooling is more efficient with this Dequeue as well, as all the objects can be released
		/// to the object pool immediately after as opposed to single dequeues, in which objects cannot be released until
		/// all the objects returned from the queue are processed.  Thus, if there were hundreds of objects dequeued 
		/// and one object took 10x as long to process, the object pool could not reclaim any objects back until that 
		/// one long operation was complete.  
		/// 
		/// This Dequeue allows us to process each batch of objects and reclaim the objects >back to the object pool.
		/// </summary>
		public virtual List<T> DequeueAll()
		{
			lock (_queueLock)
			{
				// Swaps in a new list rather than copying, so the caller owns the returned list
				// and later enqueues cannot touch it.
				var result = _queue;
				_queue = new List<T>();

				// Reset under the same lock as the swap, so an item enqueued afterwards sets the
				// event again and is not missed.
				_resetEvent.Reset();

				return result;
			}
		}

		/// <summary>
		/// Signals the consumer to consume the Queue.
		/// </summary>
		public void ForceConsumption()
		{
			lock (_queueLock)
			{
				// Wakes the consumer even when the queue is empty; DequeueAll then returns an
				// empty list.
				_resetEvent.Set();
			}
		}
	}
}
