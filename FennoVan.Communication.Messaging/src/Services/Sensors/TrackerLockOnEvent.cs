/*
 * Two sensor messages: one asks a tracker sensor to lock on to a target, using sensor and target
 * keys, and the other carries a laser transform.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
    [System.Serializable]
    public class TrackerLockOnEvent : ServiceEvent
    {
        /// <summary>
        /// Json.NET builds the message through this constructor and then fills Sensor and Target
        /// through their setters.
        /// </summary>
        [JsonConstructor]
        public TrackerLockOnEvent() { }
        public TrackerLockOnEvent(BfKey sensor, BfKey target)
        {
            Sensor = sensor;
            Target = target;
        }

        public BfKey Sensor { get; set; }

        public BfKey Target { get; set; }
    }

    [System.Serializable]
    public class LaserPositionEvent : SensorEvent
    {
        public Transform Transform { get; set; }
        public LaserPositionEvent() : base() { }
    }
}
