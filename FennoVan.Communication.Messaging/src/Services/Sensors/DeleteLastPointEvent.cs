using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
[System.Serializable]
// used to delete the latest point on the sensor
public class DeleteLastPointEvent
    : SensorEvent
{
    /// <summary>
    /// Carries the key of the sensor whose latest point is removed.
    /// </summary>
    public DeleteLastPointEvent (BfKey sensorId)
    {
        SensorId = sensorId;
    }


        public BfKey SensorId { get; set; }
    }
}
