using System;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Core.Data;
using Newtonsoft.Json;

namespace LanreFen.A2M.API.Messages
{
    /// <summary>
    /// Announces an item the metrology side created, carrying the item itself, as an
    /// ItemCreatedEvent does for the host's items.
    /// </summary>
    [Serializable]
    public class MetrologyCreatedEvent : ItemCreatedEvent
    {
        [JsonConstructor]
        public MetrologyCreatedEvent(Item item) : base(item)
        {
        }
    }
}
