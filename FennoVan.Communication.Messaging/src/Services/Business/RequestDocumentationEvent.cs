/*
 * Requests documentation, optionally for a direct help string; without one, DirectHelpString is
 * null, and ActOnItemId is null as well.
 */
using FennoVan.Core.Data.Cell;
using FennoVan.Core.Data.Tools;
using LanreFen.FennoVan.Core.Data;
using System;
using LanreFen.FennoVan.Core.Math;
using FennoVan.Core.Data.Primitives;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestDocumentationEvent : BusinessEvent
    {
        [JsonConstructor]
        public RequestDocumentationEvent(string directHelpString = null) : base(null)
        {
            DirectHelpString = directHelpString;
        }

        public string DirectHelpString
        {
            get;
            set;
        }
    }
}
