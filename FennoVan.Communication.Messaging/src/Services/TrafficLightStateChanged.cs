/*
 * A service event reporting a TrafficLightIdentifier and an IsGreen state. IsEnabled starts true
 * unless it is set otherwise.
 */
using FennoVan.Communication.Interfaces;

namespace FennoVan.Communication.Messaging.Services
{
    [System.Serializable]
    public class TrafficLightStateChanged : ServiceEvent
    {
        public TrafficLightIdentifier Id { get; set; }
        public bool IsGreen { get; set; }
        public bool IsEnabled { get; set; } = true;

        public TrafficLightStateChanged()
        {
        }
    }
}
