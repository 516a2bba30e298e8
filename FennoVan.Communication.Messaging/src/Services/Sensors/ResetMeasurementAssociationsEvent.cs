/*
 * Asks for the measurement associations of a sensor to be reset; Json.NET uses the parameterless
 * constructor and then restores Sensor through its setter.
 */
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
    [System.Serializable]
    public class ResetMeasurementAssociationsEvent : ServiceEvent
    {
        [JsonConstructor]
        public ResetMeasurementAssociationsEvent() { }

        public ResetMeasurementAssociationsEvent(BfKey sensor)
        {
            Sensor = sensor;
        }

        public BfKey Sensor { get; set; }
    }
}
