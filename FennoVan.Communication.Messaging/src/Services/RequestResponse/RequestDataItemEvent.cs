/*
 * Request for the data item with the given key, with save-as and auto-save flags; a new Guid
 * becomes its ResponseId, and the reply carries the item in Item.
 */
using System;
using FennoVan.Core;
using FennoVan.Core.Data;
using Newtonsoft.Json;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Communication.Messaging.Services.RequestResponse
{
    [System.Serializable]
    public class RequestDataItemEvent : RequestResponseEvent
    {
        [JsonConstructor]
        public RequestDataItemEvent(BfKey itemId, bool saveAs = false, bool autoSave = false)
            : base(Guid.NewGuid())
        {
            ItemId = itemId;
            SaveAs = saveAs;
            AutoSave = autoSave;
        }

        public BfKey ItemId { get; set; }

        public Item Item { get; set; }

        public bool SaveAs { get; set; }

        public bool AutoSave { get; set; }
    }
}
