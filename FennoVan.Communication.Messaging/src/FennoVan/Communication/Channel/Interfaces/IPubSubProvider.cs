using System;

namespace FennoVan.Communication.Channel.Interfaces
{
    /// <summary>
    /// Owns the publisher and subscribers that sit on top of one bus; they exist only between
    /// Create and Destroy.
    /// </summary>
    public interface IPubSubProvider
    {
        /// <summary>
        /// Gets the primary publisher.
        /// </summary>
        IPublisher PrimaryPublisher { get; }

        /// <summary>
        /// Gets primary subscriber.
        /// </summary>
        ISubscriber PrimarySubscriber { get; }

        /// <summary>
        /// Secondary subscriber.
        /// </summary>
        ISubscriber SecondarySubscriber { get; }

        /// <summary>
        /// Create the pub/sub infrastructure.
        /// </summary>
        /// <param name="bus"></param>
        void Create(IBus bus);

        /// <summary>
        /// Destroy the pub/sub infrastructure.
        /// </summary>
        void Destroy();

        /// <summary>
        /// Event raised when pub/sub infrastructure is created.
        /// </summary>
        event EventHandler<EventArgs> OnPubSubCreated;

        /// <summary>
        /// Event raised when pub/sub infrastructure is removed.
        /// </summary>
        event EventHandler<EventArgs> OnPubSubDestroyed; 
    }
}
