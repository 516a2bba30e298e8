/*
 * A sensor event holding a sensor key and an AwakeTime. The empty JsonConstructor lets
 * Newtonsoft.Json create it and then fill both settable properties, while the other constructor
 * sets them directly.
 */
using System;
using FennoVan.Communication.Messaging.Services.Sensors;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
    public class AlrinorTrackerLaserSleepEvent
        : SensorEvent
    {
        [Newtonsoft.Json.JsonConstructor]
        public AlrinorTrackerLaserSleepEvent ()
        {
            
        }
        
        public AlrinorTrackerLaserSleepEvent(BfKey sensor, DateTime awakeTime)
        {
            Sensor = sensor;
            AwakeTime = awakeTime;
        }


        public BfKey Sensor { get; set; }
        public DateTime AwakeTime { get; set; }
    }
}
