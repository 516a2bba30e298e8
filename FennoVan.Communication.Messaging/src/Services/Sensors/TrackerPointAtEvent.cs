/*
 * Asks the given sensor to point at a target transform; the two-argument constructor is also the
 * one Json.NET uses.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
    [System.Serializable]
    public class TrackerPointAtEvent : ServiceEvent
    {
        [JsonConstructor]
        public TrackerPointAtEvent(BfKey sensor, Transform target)
        {
            Sensor = sensor;
            Target = target;
        }
        public BfKey Sensor { get; set; }

        public Transform Target { get; set; }
    }
}
