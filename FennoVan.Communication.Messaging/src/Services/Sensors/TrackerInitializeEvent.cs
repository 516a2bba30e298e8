using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
    /// <summary>
    /// Sent when a tracker sensor is enabled via the UI. This will cause a warmup
    /// and initialization of the tracker
    /// </summary>
    [System.Serializable]
    public class TrackerInitializeEvent : ServiceEvent
    {
        /// <summary>
        /// Used by Json.NET; Sensor is filled through its setter.
        /// </summary>
        [JsonConstructor]
        public TrackerInitializeEvent() { }
        public TrackerInitializeEvent(BfKey sensor)
        {
            Sensor = sensor;
        }

        public BfKey Sensor { get; set; }
    }
}
