using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Measurements;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
    /// <summary>
    /// Sent when a measurement should start
    /// </summary>
    [System.Serializable]
    public class StartMeasurementEvent : ServiceEvent
    {
        /// <summary>
        /// Used by Json.NET, which then fills the properties through their setters.
        /// </summary>
        [JsonConstructor]
        public StartMeasurementEvent(){}

        /// <summary>
        /// Tool and PatchId are not set here and stay at their defaults unless assigned afterwards.
        /// </summary>
        public StartMeasurementEvent(BfKey sensor, IMeasurementSettings settings)
        {
            Sensor = sensor;
            Settings = settings;
        }

        /// <summary>The sensor to perform the measurement</summary>
        public BfKey Sensor { get; set; }

        /// <summary>The tool to perform the measurement with</summary>
        public BfKey Tool { get; set; }

        /// <summary>Settings for the measurement operation</summary>
        public IMeasurementSettings Settings { get; set; }

        /// <summary>Collection of surface normals for free measurements</summary>
        public BfKey PatchId { get; set; }
    }
}
