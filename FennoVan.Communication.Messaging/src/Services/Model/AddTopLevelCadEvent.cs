/*
 * Service event asking for a CAD model, given as its primitives and a name, to be added at the top
 * level, optionally into a named list.
 */
using System;
using System.Collections.Generic;
using FennoVan.Communication.Messaging.Services.Graphics;
using FennoVan.Core.Data.Features;
using FennoVan.Core.Data.Primitives;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Model
{
    /// <summary>
    /// The event to handle adding a top level cad.
    /// </summary>
    [Serializable]
    public class AddTopLevelCadEvent : ServiceEvent
    {
        
        [JsonProperty]
        public List<CadPrimitive> Primitives { get; }

        [JsonProperty]
        public string CadName { get; }

        [JsonProperty]
        public string ListNameToAddTo { get; }

        /// <summary>
        /// A null listNameToAddTo, which is the default, means that no target list was named.
        /// </summary>
        [JsonConstructor]
        public AddTopLevelCadEvent(List<CadPrimitive> primitives, string cadName, string listNameToAddTo = null)
        {
            Primitives = primitives;
            CadName = cadName;
            ListNameToAddTo = listNameToAddTo;
        }
    }
}
