/*
 * A service event carrying one Enable flag, set by the JSON constructor and still settable
 * afterwards.
 */
using FennoVan.Communication.Interfaces;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Snaping
{
[System.Serializable]
public class EnableSnapingEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public EnableSnapingEvent (bool enable)
    {
        Enable = enable;
    }

        public bool Enable { get; set; }

    }
}
