/*
 * A request-response event asking whether a name suits an item. The sender fills ItemId and Name,
 * and IsValid holds the answer.
 */
using System;
using FennoVan.Communication.Interfaces;
using FennoVan.Communication.Messaging.Services.RequestResponse;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.UI
{
    /// <summary>
    /// Checks if a given name is valid for a item
    /// </summary>
    [System.Serializable]
    public class CheckIsNameValidEvent
        : RequestResponseEvent
    {
        /// <summary>
        /// Every construction passes a new Guid to the base, including when Newtonsoft.Json builds
        /// the object through this constructor.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public CheckIsNameValidEvent(BfKey itemId, string name) : base(Guid.NewGuid())
        {
            ItemId = itemId;
            Name = name;
        }

        public BfKey ItemId { get; set; }
        public string Name { get; set; }
        public bool IsValid { get; set; }
    }
}
