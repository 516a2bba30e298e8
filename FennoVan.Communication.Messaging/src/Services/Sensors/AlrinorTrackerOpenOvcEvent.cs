/*
 * A service event carrying one settable sensor key. The empty JsonConstructor serves
 * deserialization, and the one-argument constructor sets the key directly.
 */
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
[System.Serializable]
public class AlrinorTrackerOpenOvcEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public AlrinorTrackerOpenOvcEvent ()
    {
    }

        public AlrinorTrackerOpenOvcEvent(BfKey sensor)
        {
            Sensor = sensor;
        }

        public BfKey Sensor { get; set; }
    }
}
