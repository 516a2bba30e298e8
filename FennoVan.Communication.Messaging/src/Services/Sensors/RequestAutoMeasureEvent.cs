using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Measurements;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
    /// <summary>
    /// Sent when an auto measure operation should take place
    /// </summary>
    [System.Serializable]
    public class RequestAutoMeasureEvent : ServiceEvent
    {
        /// <summary>The sensor to perform the autoMeasure</summary>
        public BfKey Sensor { get; set; }

        public IMeasurementSettings Settings { get; set; }

        public BfKey[] Targets { get; set; }

        /// <summary>
        /// The targets are a params array, so callers may list any number of keys; with none given,
        /// Targets is an empty array.
        /// </summary>
        public RequestAutoMeasureEvent(BfKey sensorId, 
                                       IMeasurementSettings settings, 
                                       params BfKey[] targets)
        {
            Settings    = settings;
            Sensor      = sensorId;
            Targets     = targets;
        }
    }
}
