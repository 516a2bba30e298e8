using FennoVan.Communication.Messaging;
using System;

namespace FennoVan.Communication.Channel.Interfaces
{
    /// <summary>
    /// Defines the contract of message subscriber.
    /// </summary>
    public interface ISubscriber : IDisposable
    {
        /// <summary>
        /// Identifier of this subscriber instance, matching the Key on publishers.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// subscribe for events of type 'T'
        /// </summary>
        void Subscribe<T>(Action<T> callback) where T : Event;
    }

    /// <summary>
    /// Interface for a subscription's life-time.
    /// </summary>
    internal interface ISubscriptionToken
    {
        /// <summary>
        /// Removes the subscription.
        /// </summary>
        void Unsubscribe();
    }
}
