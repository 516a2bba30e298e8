/*
 * Requests one action applied to several items at once; the keys travel in Items and ActOnItemId
 * is null.
 */
using System;
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestMultiItemActionEvent : BusinessEvent
    {
        [JsonConstructor]
        public RequestMultiItemActionEvent(List<BfKey> items, MultiItemAction action) : base(null)
        {
            Items = items;
            Action = action;
        }
        public MultiItemAction Action { get; set; }

        public List<BfKey> Items { get; set; }
    }
}
