using System.Collections.Generic;
using System.Threading;

namespace LanreFen.FennoVan.Core.Interfaces
{
    /// <summary>
    /// Thread safe queue, generic should be a class
    /// </summary>
    public interface IThreadSafeQueue<T>
    {
        string Name { get; }
        /// <summary>
        /// The waiter is signalled whenever something is enqueued.
        /// </summary>
        WaitHandle Waiter { get; }
        bool IsEmpty { get; }

        /// <summary>
        /// puts task in the queue and sets event.
        /// new task will now be available to GetAndRemove calls
        /// </summary>
        void Enqueue(T task);

        /// <summary>
        /// puts all tasks in the queue and sets the event.
        /// new tasks will now be available to GetAndRemove calls
        /// </summary>
        void Enqueue(IEnumerable<T> tasks);

        /// <summary>
        /// Empties the queue and returns everything it held.
        /// </summary>
        List<T> DequeueAll();

        /// <summary>
        /// Pushes pending items to consumers straight away.
        /// </summary>
        void ForceConsumption();
    }
}
