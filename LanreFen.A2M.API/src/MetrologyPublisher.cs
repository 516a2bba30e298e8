/*
 * Wraps a bus publisher so that every event's Sender is stamped as Metrology before forwarding;
 * the other members delegate directly.
 */
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging;


namespace LanreFen.A2M.API
{
    public class MetrologyPublisher : IPublisher
    {
        private readonly IPublisher _publisher;

        public MetrologyPublisher(IPublisher publisher)
        {
            _publisher = publisher;
        }

        public void Dispose()
        {
            _publisher.Dispose();
        }

        public void Publish(Event data)
        {
            // Overwrites any sender the caller set, which lets receivers recognise this
            // component's own events.
            data.Sender = SenderComponent.Metrology;
            _publisher.Publish(data);
        }

        public void AccumulateDataEvents()
        {
            _publisher.AccumulateDataEvents();
        }

        public void Release()
        {
            _publisher.Release();
        }

        public string Key => _publisher.Key;
    }
}
