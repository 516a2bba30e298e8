/*
 * Service event reporting a machine's joint limits, giving the lowest and highest allowed joint
 * values as two JointSets together with the machine's key.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;
using System;

namespace FennoVan.Communication.Messaging.Services.Hardware.Machines
{
    [Serializable]
    public class ReceivedRobotLimitsEvent : ServiceEvent
    {
        /// <summary>
        /// This is paired with MaxLimits, and both are stored as received without being compared.
        /// </summary>
        public JointSet MinLimits { get; set; }
        public JointSet MaxLimits { get; set; }
        public BfKey MachineId { get; set; }

        [JsonConstructor]
        public ReceivedRobotLimitsEvent(JointSet minLimits, JointSet maxLimits, BfKey machineId)
        {
            this.MinLimits = minLimits;
            this.MaxLimits = maxLimits;
            this.MachineId = machineId;
        }
    }
}
