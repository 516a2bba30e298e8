/*
 * Requests applying one change-all action to a named list on an item; ListName is fixed at
 * construction, while Action stays settable.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestListChangeAllEvent : BusinessEvent
    {
        [JsonConstructor]
        public RequestListChangeAllEvent(BfKey actOnItemId, string listName, ChangeAllAction action) : base(actOnItemId)
        {
            ListName = listName;
            Action = action;
        }
        public string ListName { get; }
        public ChangeAllAction Action { get; set; }
    }
}
