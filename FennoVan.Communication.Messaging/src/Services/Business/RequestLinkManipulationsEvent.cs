/*
 * Requests a link manipulation action on the item identified by ActOnItemId; Newtonsoft rebuilds
 * the event through the marked constructor.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestLinkManipulationsEvent : BusinessEvent
    {
        [JsonConstructor]
        public RequestLinkManipulationsEvent(BfKey actOnItemId, LinkManipulations action)
            : base(actOnItemId)
        {
            Action = action;
        }
        public LinkManipulations Action
        {
            get;
            set;
        }
    }
}
