/*
 * Announces a new selection type, carried as its only property.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Selection
{
    [System.Serializable]
    public class SelectionTypeChangedEvent : ServiceEvent
    {
        public SelectionType SelectionType { get; set; }
    }
}
