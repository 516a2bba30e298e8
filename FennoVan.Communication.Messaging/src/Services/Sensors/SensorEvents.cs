/*
 * SensorEvent is the common base for sensor messages; status messages derive from it, and
 * SetPositionEvent carries a target position.
 */
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
    [System.Serializable]
    public class SensorEvent : ServiceEvent
    {
    }

    [System.Serializable]
    public class SensorStatusEvent : SensorEvent
    {
    }

    [System.Serializable]
    public class SetPositionEvent : SensorEvent
    {
        public Point Position { get; set; }

        public SetPositionEvent():base(){}
    }
}
