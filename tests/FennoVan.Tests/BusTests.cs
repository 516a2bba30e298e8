/*
 * Tests the in-process bus. Subscribers receive only events of the exact type they subscribed to,
 * and disposing a subscriber removes every handler it holds. Numbered channels keep events apart.
 * A publisher in accumulation mode holds data events back and delivers them as one composite on
 * Release, while other events pass straight through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FennoVan.Communication.Channel;
using FennoVan.Communication.Messaging;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services;
using LanreFen.FennoVan.Core.Data;
using Xunit;

namespace FennoVan.Tests
{
    public class BusTests
    {
        /// <summary>
        /// One key shared by every event in these tests; it is a new Guid on each run, and only its
        /// presence on the events matters.
        /// </summary>
        private static readonly BfKey Item = new BfKey(Guid.NewGuid());

        [Fact]
        public void SubscribersGetOnlyTheirExactTypeUntilUnsubscribed()
        {
            var bus = new Bus();
            var publisher = bus.GetPublisher();
            var subscriber = bus.GetSubscriber();
            var received = new List<Event>();
            subscriber.Subscribe<PropertyChangedEvent>(received.Add);
            subscriber.Subscribe<SyncEvent>(received.Add);
            subscriber.Subscribe<ExitEvent>(received.Add);
            subscriber.Subscribe<DataEvent>(received.Add);

            var change = new PropertyChangedEvent(Item, "Name", "a", "b");
            var sync = new SyncEvent(SenderComponent.Model);
            publisher.Publish(change);
            publisher.Publish(sync);
            // ItemDeletedEvent has no handler of its own, so nothing records it, even though a
            // DataEvent handler is registered; only change and sync land in the list.
            publisher.Publish(new ItemDeletedEvent(new FennoVan.Core.Data.Item()));
            Assert.Equal(new Event[] { change, sync }, received);

            // SyncEvent is a data-channel event that is no DataEvent: it must be removed as well.
            subscriber.Dispose();
            publisher.Publish(change);
            publisher.Publish(sync);
            publisher.Publish(new ExitEvent(1));
            // The count stays at two: none of the four handlers fires after Dispose, the ExitEvent
            // handler included.
            Assert.Equal(2, received.Count);
        }

        [Fact]
        public void IndexedSubscribersHearOnlyTheirChannel()
        {
            var bus = new Bus();
            var onZero = 0;
            var onOne = 0;
            bus.GetSubscriber(0).Subscribe<ExitEvent>(e => onZero++);
            bus.GetSubscriber(1).Subscribe<ExitEvent>(e => onOne++);

            // Publisher 0 sends once and publisher 1 twice; the counts 1 and 2 show that neither
            // channel hears the other.
            bus.GetPublisher(0).Publish(new ExitEvent(1));
            bus.GetPublisher(1).Publish(new ExitEvent(1));
            bus.GetPublisher(1).Publish(new ExitEvent(1));

            Assert.Equal(1, onZero);
            Assert.Equal(2, onOne);
        }

        [Fact]
        public void AccumulatedDataEventsArriveAsOneCompositeOnRelease()
        {
            var bus = new Bus();
            var publisher = bus.GetPublisher();
            var subscriber = bus.GetSubscriber();
            var composites = new List<CompositeEvent>();
            var changes = 0;
            var exits = 0;
            subscriber.Subscribe<CompositeEvent>(composites.Add);
            subscriber.Subscribe<PropertyChangedEvent>(e => changes++);
            subscriber.Subscribe<ExitEvent>(e => exits++);

            // From here on, data events are held back while other events are delivered at once:
            // the ExitEvent below is counted before Release.
            publisher.AccumulateDataEvents();
            var first = new PropertyChangedEvent(Item, "Name", "a", "b");
            var second = new PropertyChangedEvent(Item, "Color", null, null);
            publisher.Publish(first);
            publisher.Publish(new ExitEvent(1));
            publisher.Publish(second);

            Assert.Equal(1, exits);
            Assert.Empty(composites);
            publisher.Release();

            // The held PropertyChangedEvents arrive only inside the composite, in publish order,
            // and never one by one to their own handler.
            Assert.Equal(0, changes);
            var composite = Assert.Single(composites);
            Assert.Equal(new Event[] { first, second }, composite.Events.ToList());

            // Release also ends accumulation: the same event published afterwards goes straight to
            // its handler and raises changes to 1.
            publisher.Publish(first);
            Assert.Equal(1, changes);
        }
    }
}
