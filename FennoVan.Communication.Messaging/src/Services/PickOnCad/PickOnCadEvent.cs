/*
 * Two PickOnCad messages: one announces a new mode through its Json-bound constructor, and the
 * other carries a target transform with the mode it was picked in.
 */
using FennoVan.Core.Data;
using Newtonsoft.Json;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Communication.Messaging.Services.PickOnCad
{
    /// <summary>
    /// Sent when PickOnCad mode changes
    /// </summary>
    [System.Serializable]
    public class PickOnCadModeChangedEvent : ServiceEvent
    {
        [JsonConstructor]
        public PickOnCadModeChangedEvent(PickOnCadMode mode)
        {
            Mode = mode;
        }

        public PickOnCadMode Mode { get;  set; }
    }

    [System.Serializable]
    public class PickOnCadEvent : ServiceEvent
    {

        public Transform TargetInfo { get; set; }

        public PickOnCadMode Mode { get; set; }
    }
}
