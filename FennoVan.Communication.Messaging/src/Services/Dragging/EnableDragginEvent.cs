/*
 * Message that turns dragging on or off, with a second flag that limits it to machines; both
 * values are set through the Json-bound constructor.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Dragging
{
    [System.Serializable]
    public class EnableDragginEvent : ServiceEvent
    {
        [JsonConstructor]
        public EnableDragginEvent(bool enable, bool enableMachinesOnly)
        {
            Enable = enable;
            EnableMachinesOnly = enableMachinesOnly;
        }

        public bool Enable { get; set; }

        public bool EnableMachinesOnly { get; set; }
    }
}
