using FennoVan.Core.Data;
using Newtonsoft.Json;
using System;

namespace FennoVan.Communication.Messaging.Services.Model
{
    /// <summary>
    /// Event used for associating an item into the 
    /// repository as a list item.
    /// </summary>
    [Serializable]
    public class AddTopLevelItemEvent : ServiceEvent
    {
        /// <summary>
        /// JsonProperty lets Json.NET handle the get-only Item, which is filled through the
        /// JsonConstructor.
        /// </summary>
        [JsonProperty]
        public Item Item { get; }

        /// <summary>
        /// Creates an instance of a <see cref="AddTopLevelItemEvent"/>.
        /// </summary>
        /// <param name="item">Item to be added to the repository.</param>
        [JsonConstructor]
        public AddTopLevelItemEvent(Item item)
        {
            Item = item;
        }
    }
}
