using System;

namespace FennoVan.Communication.Channel.Interfaces
{
    /// <summary>
    /// Defines the contract of the message bus.
    /// </summary>
    public interface IBus : IDisposable
    {
        /// <summary>
        /// Initializes the message bus using command line arguments.
        /// </summary>
        /// <param name="args">Command line arguments.</param>
        void Initialize(params string[] args);

        /// <summary>
        /// Creates a instance of message publisher.
        /// </summary>
        IPublisher GetPublisher(int index = 0);

        /// <summary>
        /// Creates an instance of message subscriber.
        /// </summary>
        /// <returns>An instance of <see cref="ISubscriber"/> class.</returns>
        ISubscriber GetSubscriber(int index = 0);
    }
}
