using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging;
using System;

namespace FennoVan.Communication.Channel.Testing
{
    /// <summary>
    /// Internal subscriber as helper class to simulate the behaviour of real subscriber.
    /// </summary>
    public class FakeSubscriber : ISubscriber
    {
        #region Constructor

        /// <summary>
        /// No callbacks are stored and nothing is ever invoked, so code under test receives no
        /// events through this subscriber.
        /// </summary>
        public FakeSubscriber()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Never assigned, so Key is always null for this fake.
        /// </summary>
        public string Key { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Unused because callbacks are provided directly
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// subscribe for events of type 'T'
        /// </summary>
        public void Subscribe<T>(Action<T> callback) where T : Event
        {
        }

        /// <summary>
        /// unsubscribe for events of type 'T'
        /// </summary>
        public void Unsubscribe<T>(Action<T> callback) where T : Event
        {
        }

        #endregion
    }
}
