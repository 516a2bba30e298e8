using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
    /// <summary>
    /// Sent when a tracker sensor is disabled via the UI
    /// </summary>
    [System.Serializable]
    public class TrackerGoHomeEvent : ServiceEvent
    {
        /// <summary>
        /// Used by Json.NET; Sensor is filled through its setter.
        /// </summary>
        [JsonConstructor]
        public TrackerGoHomeEvent() { }
        public TrackerGoHomeEvent(BfKey sensor)
        {
            Sensor = sensor;
        }

        public BfKey Sensor { get; set; }
    }
}
