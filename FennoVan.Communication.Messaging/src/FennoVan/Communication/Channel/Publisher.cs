/*
 * Sends events to one Bus and can buffer data events. After AccumulateDataEvents, service events
 * still go out at once. All other events are held until Release publishes them together as one
 * CompositeEvent.
 */
using System.Collections.Generic;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging;
using FennoVan.Communication.Messaging.Data;

namespace FennoVan.Communication.Channel
{
    public class Publisher:IPublisher
    {
        private readonly Bus _bus;
        private bool _accumulate;
        private List<Event> _accumulatedEvents = new List<Event>();

        public string Key { get; } = "Not assigned";

        public Publisher(Bus bus)
        {
            _bus = bus;
        }

        public void Publish(Event data)
        {
            if (!_accumulate)
            {
                _bus.Publish(data);
                return;
            }
            if (data.Channel==Messaging.Channel.Service)
            {
                _bus.Publish(data);
                return;                
            }

            // Guards the list against a concurrent Release or Dispose that swaps it.
            lock (this)
            {
                _accumulatedEvents.Add(data);                
            }
        }

        public void AccumulateDataEvents()
        {
            _accumulate = true;
        }

        public void Release()
        {
            // Clears the flag before swapping the buffer, then publishes even when nothing was
            // buffered, which gives a CompositeEvent with zero events. Subscribers must subscribe
            // to CompositeEvent itself to receive it, because the bus matches exact types.
            _accumulate = false;
            List<Event> current;
            lock (this)
            {
                current = _accumulatedEvents;
                _accumulatedEvents = new List<Event>();
            }
            var compositeEvent = new CompositeEvent(current);
            _bus.Publish(compositeEvent);
        }

        public void Dispose()
        {
            // Drops buffered events without publishing them and leaves accumulation mode as it
            // was.
            lock (this)
            {
                _accumulatedEvents = new List<Event>();
            }
        }
    }
}
