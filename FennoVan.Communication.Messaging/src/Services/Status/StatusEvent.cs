/*
 * A service event wrapping a single StatusObject. It arrives through the constructor
 * Newtonsoft.Json uses and can be replaced afterwards through its setter.
 */
using System;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.StatusObjects;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Status
{
[System.Serializable]
public class StatusEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public StatusEvent (StatusObject status)
    {
        Status = status;
    }

        public StatusObject Status { get; set; }
    }
}
