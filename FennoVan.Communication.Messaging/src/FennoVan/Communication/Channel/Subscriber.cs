/*
 * Registers callbacks on one Bus and keeps every returned token, so that Dispose can remove them
 * all.
 */
using System;
using System.Collections.Generic;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging;

namespace FennoVan.Communication.Channel
{

    public class Subscriber:ISubscriber
    {
        private readonly Bus _bus;
        private readonly List<ISubscriptionToken> _subscriptions = new List<ISubscriptionToken>();

        public string Key { get; } = "Not assigned";

        public Subscriber(Bus bus)
        {
            _bus = bus;
        }

        public void Subscribe<T>(Action<T> callback) where T : Event
        {
            _subscriptions.Add(_bus.Subscribe(callback));
        }

        public void Dispose()
        {
            // Tokens stay in the list after Dispose. A second Dispose unsubscribes again, but
            // finds nothing on the bus and changes nothing.
            foreach (var subscription in _subscriptions)
            {
                subscription.Unsubscribe();
            }

        }
    }
}
