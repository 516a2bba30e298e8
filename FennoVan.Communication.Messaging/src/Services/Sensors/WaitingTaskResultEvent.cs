/*
 * Sensor status reporting a task's name and whether it succeeded.
 */
namespace FennoVan.Communication.Messaging.Services.Sensors
{
    [System.Serializable]
    public class WaitingTaskResultEvent : SensorStatusEvent
    {
        public string TaskName { get; set; }
        public bool Success { get; set; }
    }
}
