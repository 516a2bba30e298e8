/*
 * Reports Channel.Data as the channel of derived events, unless a subclass overrides Channel
 * again.
 */
using System;
using FennoVan.Communication.Interfaces;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public abstract class DataChannelEvent : Event
    {
        public override Channel Channel
        {
            get
            {
                return Channel.Data;
            }
        }

        protected DataChannelEvent()
        {

        }
    }
}
