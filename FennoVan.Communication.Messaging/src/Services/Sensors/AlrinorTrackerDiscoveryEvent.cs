/*
 * A service event used in tracker discovery. The one-key constructor leaves IsResponse false,
 * while the two-argument constructor attaches a map from TrackerInfo to IPAddress and sets
 * IsResponse true. The parameterless JsonConstructor leaves the properties for the serializer to
 * fill.
 */
using System.Collections.Generic;
using System.Net;
using FennoVan.Communication.Interfaces;
using FennoVan.Communication.Messaging.Data;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Sensors.Tracker;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
[System.Serializable]
public class AlrinorTrackerDiscoveryEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public AlrinorTrackerDiscoveryEvent ()
    {
    }

        public AlrinorTrackerDiscoveryEvent(BfKey sensor)
        {
            Sensor = sensor;
        }
         

    public AlrinorTrackerDiscoveryEvent (BfKey sensor, Dictionary<TrackerInfo, IPAddress> trackerInfos)
    {
        
            Sensor = sensor;
        TrackerInfos = trackerInfos;
        IsResponse = true;
    }

        /// <summary>
        /// Starts empty, so an instance that is not a response holds an empty map rather than null.
        /// The response constructor replaces it with the caller's own dictionary instance.
        /// </summary>
        public Dictionary<TrackerInfo, IPAddress> TrackerInfos { get; set; }
        = new Dictionary<TrackerInfo, IPAddress>();

        public bool IsResponse { get; set; }
        
        public BfKey Sensor { get; set; }
    }
}
