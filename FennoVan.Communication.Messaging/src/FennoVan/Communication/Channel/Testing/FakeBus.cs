/*
 * A bus that delivers nothing: its publishers discard every event. Each GetPublisher or
 * GetSubscriber call returns a new fake whatever the index, and Initialize and Dispose do nothing.
 */
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging;

namespace FennoVan.Communication.Channel.Testing
{
    public class FakeBus : IBus
    {
        public void Dispose()
        {
        }

        public void Initialize(params string[] args)
        {
        }

        public IPublisher GetPublisher(int index = 0)
        {
            return new FakePublisher();
        }

        public ISubscriber GetSubscriber(int index = 0)
        {
            return new FakeSubscriber();
        }
    }

    public class FakePublisher : IPublisher
    {
        public void Dispose()
        {
            
        }

        /// <summary>
        /// Accumulating and Release have no effect, since nothing is ever buffered or sent.
        /// </summary>
        public void AccumulateDataEvents()
        {
            
        }

        public void Release()
        {
            
        }

        /// <summary>
        /// Never assigned, so Key is null.
        /// </summary>
        public string Key { get; }
        public void Publish(Event data)
        {
            
        }
    }
}
