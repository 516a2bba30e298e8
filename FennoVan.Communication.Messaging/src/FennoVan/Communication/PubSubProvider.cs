/*
 * Holds one publisher and two subscribers taken from a bus, and announces when they are set up and
 * torn down. Create fetches all three endpoints from fixed bus channels before raising
 * OnPubSubCreated, so handlers can already read the properties. Destroy disposes and clears each
 * endpoint before raising OnPubSubDestroyed.
 */
using FennoVan.Communication.Channel.Interfaces;
using System;

namespace FennoVan.Communication
{
    public class PubSubProvider : IPubSubProvider
    {
        public IPublisher PrimaryPublisher { get; set; }
        public ISubscriber PrimarySubscriber { get; set; }
        public ISubscriber SecondarySubscriber { get; set; }

        public event EventHandler<EventArgs> OnPubSubCreated;
        public event EventHandler<EventArgs> OnPubSubDestroyed;

        public void Create(IBus bus)
        {
            PrimaryPublisher = bus.GetPublisher(BusChannel.PrimaryPublisher);
            PrimarySubscriber = bus.GetSubscriber(BusChannel.PrimarySubscriber);
            SecondarySubscriber = bus.GetSubscriber(BusChannel.SecondarySubscriber);
            // The null-conditional call makes this a no-op when nobody has subscribed.
            OnPubSubCreated?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            // Each null check lets Destroy run before Create, or twice in a row, without throwing.
            PrimaryPublisher?.Dispose();
            PrimaryPublisher = null;
            PrimarySubscriber?.Dispose();
            PrimarySubscriber = null;
            SecondarySubscriber?.Dispose();
            SecondarySubscriber = null;
            OnPubSubDestroyed?.Invoke(this, EventArgs.Empty);
        }
    }
}
