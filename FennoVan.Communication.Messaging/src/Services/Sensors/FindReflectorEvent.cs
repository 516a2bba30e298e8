using FennoVan.Communication.Messaging.Services.Sensors;
using Newtonsoft.Json;

/// <summary>
///   Searches for a Reflector at the approx distance
/// </summary>
namespace FennoVan.Communication.Messaging.Services.Sensors
{
[System.Serializable]
public class FindReflectorEvent
    : SensorEvent
{

        /// <summary>
        /// Defaults to 0 unless the sender sets it.
        /// </summary>
        public float ApproxDistance { get; set; }
    }
}
