/*
 * Sensor message with no payload, whose type alone asks for a status.
 */
namespace FennoVan.Communication.Messaging.Services.Sensors
{
    [System.Serializable]
    public class RequestStatusEvent : SensorEvent
    {
        public RequestStatusEvent() : base() {}
    }
}
