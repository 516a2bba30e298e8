/*
 * A service event carrying a Guid marker, set in the constructor and still settable later.
 */
using System;
using FennoVan.Communication.Interfaces;
using FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.UndoRedo
{
[System.Serializable]
public class RequestUndoToMarkerEvent
    : ServiceEvent
{
    public RequestUndoToMarkerEvent (Guid marker)
    {
        Marker = marker;
    }

        public Guid Marker { get; set; }
}
}
