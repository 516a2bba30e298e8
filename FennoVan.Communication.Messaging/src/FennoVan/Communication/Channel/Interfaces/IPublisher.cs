using FennoVan.Communication.Messaging;
using System;

namespace FennoVan.Communication.Channel.Interfaces
{
    /// <summary>
    /// Defines the contract of message publisher.
    /// </summary>
    public interface IPublisher : IDisposable
    {
        /// <summary>
        /// Identifier of the instance.
        /// </summary>
        string Key { get;}

        /// <summary>
        /// Publishes the event.
        /// </summary>
        /// <param name="data">The message data.</param>
        void Publish(Event data);

        /// <summary>
        /// Accumulates the events in the publisher queue (so that the subscriber is not immediately flooded with many events). e.g.: during drag operations.
        /// </summary>
        void AccumulateDataEvents();

        /// <summary>
        /// Releases any accumulated data events that have not been transported to the subscriber yet.
        /// </summary>
        void Release();
    }
}
