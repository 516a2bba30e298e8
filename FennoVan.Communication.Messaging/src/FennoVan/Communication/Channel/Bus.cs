/*
 * Routes events in process from publishers to subscriber callbacks. It keeps two maps from exact
 * event type to invokers, one for data-channel events and one for service events, each under its
 * own lock. Subscribe picks the map by whether the type derives from DataChannelEvent, Publish
 * picks it by the event's Channel value, and Unsubscribe repeats the Subscribe test. Publish
 * copies the matching list under the lock and runs the callbacks outside it, on the caller's
 * thread. Each non-zero index gets a separate Bus instance, created on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services.UndoRedo;

namespace FennoVan.Communication.Channel
{
    public class Bus : IBus
    {
        /// <summary>
        /// Keyed by the exact event type a handler subscribed with. A type's list is removed once
        /// its last handler leaves.
        /// </summary>
        private readonly Dictionary<Type, List<IEventInvoker>> _serviceChannel = new Dictionary<Type, List<IEventInvoker>>();
        private readonly Dictionary<Type, List<IEventInvoker>> _dataChannel = new Dictionary<Type, List<IEventInvoker>>();
        private readonly object _serviceLock = new object();
        private readonly object _dataLock = new object();
        /// <summary>
        /// Child buses for non-zero indexes, each with its own maps. Access is guarded by locking
        /// the dictionary itself.
        /// </summary>
        private readonly Dictionary<int, Bus> _indexBuses = new Dictionary<int, Bus>();

        public virtual void Initialize(params string[] args)
        {
        }

        /// <summary>
        /// Each index is a channel of its own: a publisher reaches only the subscribers of its index,
        /// as on the network buses. Index 0 is this bus.
        /// </summary>
        public IPublisher GetPublisher(int index = 0)
        {
            return new Publisher(GetIndexBus(index));
        }

        public ISubscriber GetSubscriber(int index = 0)
        {
            return new Subscriber(GetIndexBus(index));
        }

        private Bus GetIndexBus(int index)
        {
            // Any other index, including a negative one, gets a child bus created once and then
            // reused. For example, asking for index 3 twice yields the same bus.
            if (index == 0) return this;
            lock (_indexBuses)
            {
                if (!_indexBuses.TryGetValue(index, out var bus))
                {
                    bus = new Bus();
                    _indexBuses[index] = bus;
                }
                return bus;
            }
        }

        internal ISubscriptionToken Subscribe<T>(Action<T> handler) where T : Event
        {
            Type eventType = typeof (T);
            if (typeof (DataChannelEvent).IsAssignableFrom(eventType))
            {
                lock (_dataLock)
                {
                    return Subscribe(_dataChannel, handler);
                }
            }
            lock (_serviceLock)
            {
                return Subscribe(_serviceChannel, handler);
            }
        }

        internal void Publish(Event data)
        {
            List<IEventInvoker> handlers = null;

            if (data.Channel == Messaging.Channel.Data)
            {
                lock (_dataLock)
                {
                    // The lookup uses data.GetType(), so only handlers subscribed for that exact
                    // type run. A handler subscribed for DataEvent is not called for a
                    // PropertyChangedEvent. If there are no subscribers, the method returns early.
                    if (!TryGetHandlers(_dataChannel, data, out handlers)) return;
                }
            }
            else
            {
                lock (_serviceLock)
                {
                    if (!TryGetHandlers(_serviceChannel, data, out handlers)) return;
                }
            }

            // Run all callbacks.
            foreach (var handler in handlers)
            {
                // Runs outside the lock on the copied list, so a callback may subscribe or
                // unsubscribe without affecting this dispatch. An exception from a callback stops
                // the remaining callbacks.
                handler.Execute(data);
            }
        }

        private void Unsubscribe(IEventInvoker handler)
        {

            var eventType = handler.Type;
            // Same routing test as Subscribe, so every handler is looked for in the map it was put in.
            if (typeof (DataChannelEvent).IsAssignableFrom(eventType))
            {
                lock (_dataLock)
                {
                    Unsubscribe(_dataChannel, handler);
                }
            }
            else
            {
                lock (_serviceLock)
                {
                    Unsubscribe(_serviceChannel, handler);
                }
            }
        }

        private void Unsubscribe(Dictionary<Type, List<IEventInvoker>> channel, IEventInvoker handler)
        {
            List<IEventInvoker> subscriptions;
            if (!channel.TryGetValue(handler.Type, out subscriptions))
            {
                return;
            }

            // Matches by reference and removes only the first match found from the end. A handler
            // that is not found leaves the map unchanged, so unsubscribing twice has no further
            // effect.
            for (int index = subscriptions.Count - 1; index >= 0; index--)
            {
                if (subscriptions[index] == handler)
                {
                    subscriptions.RemoveAt(index);

                    if (subscriptions.Count == 0)
                    {
                        channel.Remove(handler.Type);
                    }
                    return;
                }
            }
        }

        private ISubscriptionToken Subscribe<T>(Dictionary<Type, List<IEventInvoker>> channel, Action<T> handler) where T : Event
        {
            // The invoker receives this bus's Unsubscribe as its callback and is returned as the
            // token. Calling Unsubscribe on the token removes it from this same bus.
            var eventInvoker = new EventInvoker<T>(handler, Unsubscribe);
            List<IEventInvoker> subscriptions;

            // Add the action to a list of callbacks.
            if (!channel.TryGetValue(eventInvoker.Type, out subscriptions))
            {
                subscriptions = new List<IEventInvoker>();
                channel[eventInvoker.Type] = subscriptions;
            }
            subscriptions.Add(eventInvoker);

            return eventInvoker;
        }

        private bool TryGetHandlers(Dictionary<Type, List<IEventInvoker>> channel, Event data, out List<IEventInvoker> handlers)
        {
            handlers = null;
            List<IEventInvoker> subscriptions;

            if (!channel.TryGetValue(data.GetType(), out subscriptions))
            {
                return false;
            }

            // Copy the list to avoid modifying while enumerating.
            handlers = subscriptions.ToList();

            return true;
        }

        /// <summary>
        /// Nothing is released here; subscriptions stay registered after Dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
