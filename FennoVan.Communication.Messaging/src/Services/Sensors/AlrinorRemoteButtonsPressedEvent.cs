/*
 * A sensor event that records, for one sensor key, an AlrinorRemoteButton value and an
 * AlrinorRemoteAction value. All three are set in the constructor and remain settable.
 */
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
    [System.Serializable]
    public class AlrinorRemoteButtonsPressedEvent : SensorEvent
    {
        public AlrinorRemoteButtonsPressedEvent(BfKey sensorId, AlrinorRemoteButton button, AlrinorRemoteAction action)
        {
            SensorId = sensorId;
            Button = button;
            Action = action;
        }


        public BfKey SensorId { get; set; }
        public AlrinorRemoteButton Button { get; set; }
        public AlrinorRemoteAction Action { get; set; }
    }
}
