/*
 * Request for the selection between two keys; each request gets a new ResponseId, and the reply
 * fills Selection, which starts empty.
 */
using System;
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Selection
{
    [System.Serializable]
    public class RequestSelectionBetweenEvent : RequestResponse.RequestResponseEvent
    {
        public List<BfKey> Selection { get; set; } = new List<BfKey>();


        [JsonConstructor]
        public RequestSelectionBetweenEvent(BfKey first, BfKey second) : base(Guid.NewGuid())
        {
            First = first;
            Second = second;
        }

        public BfKey First { get; set; }

        public BfKey Second { get; set; }
    }
}
