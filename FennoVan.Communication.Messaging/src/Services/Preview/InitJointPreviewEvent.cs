/*
 * A service event that sets up a joint preview. The joint and machine keys, an optional linked
 * machine key, the external flag and a min/max limit pair are fixed at construction and restored
 * from JSON through the annotated constructor. HoldPosition and UseLinked stay settable
 * afterwards.
 */
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Preview
{
[System.Serializable]
public class InitJointPreviewEvent
    : ServiceEvent
{
    /// <summary>
    /// linkedMachineId defaults to null, so LinkedMachineId stays null unless a second machine is
    /// passed. The constructor never sets UseLinked or HoldPosition, so both start false.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    public InitJointPreviewEvent (BfKey jointId, bool isExternal, double minLimit, double maxLimit, BfKey machineId, BfKey linkedMachineId = null)
    {
        IsExternal = isExternal;
        JointId = jointId;
        MachineId = machineId;
        LinkedMachineId = linkedMachineId;
        MinLimit = minLimit;
        MaxLimit = maxLimit;
    }

    [Newtonsoft.Json.JsonProperty]
    public bool IsExternal { get; }

    [Newtonsoft.Json.JsonProperty]
        public BfKey JointId { get; }

        [Newtonsoft.Json.JsonProperty]
        public BfKey MachineId { get; }

        [Newtonsoft.Json.JsonProperty]
        public BfKey LinkedMachineId { get; }

        [Newtonsoft.Json.JsonProperty]
        public double MinLimit { get; }

        [Newtonsoft.Json.JsonProperty]
        public double MaxLimit { get; }

        public bool HoldPosition { get; set; }

        public bool UseLinked { get; set; }
    }
}
