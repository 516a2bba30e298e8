using FennoVan.Communication.Messaging;
using System.Collections.Generic;

namespace FennoVan.Communication.Interfaces
{
    /// <summary>
    /// Defines the contract of event queue.
    /// </summary>
    public interface IEventQueue
    {
        /// <summary>
        /// Enqueues the task.
        /// </summary>
        /// <param name="task">The task.</param>
        void Enqueue(Event task);

        /// <summary>
        /// Enqueues the tasks.
        /// </summary>
        /// <param name="tasks">The tasks.</param>
        void Enqueue(IEnumerable<Event> tasks);
    }
}
