using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
    /// <summary>
    /// Sent when a measurement should stop
    /// </summary>
    [System.Serializable]
    public class StopMeasurementEvent : ServiceEvent
    {
        /// <summary>
        /// Used by Json.NET; the properties are filled through their setters.
        /// </summary>
        [JsonConstructor]
        public StopMeasurementEvent() { }
        public StopMeasurementEvent(BfKey sensor)
        {
            Sensor = sensor;
        }

        /// <summary>The sensor to perform the measurement</summary>
        public BfKey Sensor { get; set; }
    }
}
