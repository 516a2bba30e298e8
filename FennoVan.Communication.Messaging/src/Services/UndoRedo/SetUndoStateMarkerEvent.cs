/*
 * A data-channel event carrying a Guid marker. It derives from DataChannelEvent rather than
 * ServiceEvent, and Newtonsoft.Json rebuilds it through the annotated constructor.
 */
using System;
using FennoVan.Communication.Interfaces;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.UndoRedo
{
[System.Serializable]
public class SetUndoStateMarkerEvent
    : DataChannelEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public SetUndoStateMarkerEvent (Guid marker)
    {
        Marker = marker;
    }

        public Guid Marker { get; set; }
}
}
