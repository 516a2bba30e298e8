/*
 * Message with no payload that ends a drag; its type alone carries the meaning.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Dragging
{
    [System.Serializable]
    public class TerminateDragEvent : ServiceEvent
    {
        [JsonConstructor]
        public TerminateDragEvent()
        {
        }
    }
}
