/*
 * Serializable base for bus messages: every event starts undoable and travels on the service
 * channel unless a subclass constructor passes a different channel.
 */
using FennoVan.Communication.Channel;
using System;

namespace FennoVan.Communication.Messaging
{
    [Serializable]
    public abstract class Event
    {
        public bool IsUndoable { get; set; } = true;

        public virtual Channel Channel { get; } = Channel.Service;

        protected Event()
        {
        }

        protected Event(Channel channel)
        {
            Channel = channel;
        }

        public SenderComponent Sender { get; set; }
    }
}
