/*
 * A service event that sets up a tool preview for a machine, with an optional linked machine. Both
 * keys are read-only and are restored from JSON through the constructor.
 */
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Communication.Messaging.Services.Preview
{
[System.Serializable]
public class InitToolPreviewEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public InitToolPreviewEvent (BfKey machineId, BfKey linkedMachineId = null)
    {
        MachineId = machineId;
        LinkedMachineId = linkedMachineId;
    }

        [Newtonsoft.Json.JsonProperty]
        public BfKey MachineId { get; }
        
        [Newtonsoft.Json.JsonProperty]
        public BfKey LinkedMachineId { get; }

        /// <summary>
        /// The constructor does not set this, so it starts false.
        /// </summary>
        public bool UseLinked { get; set; }
    }
}
