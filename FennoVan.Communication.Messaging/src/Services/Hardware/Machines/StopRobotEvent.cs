/*
 * Service event asking the machine with the given key to stop. The key is its only content and the
 * sole argument of its JSON constructor.
 */
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;
using System;

namespace FennoVan.Communication.Messaging.Services.Hardware.Machines
{
    /// <summary>
    /// Event message for stop Robot 
    /// </summary>
    [Serializable]
    public class StopRobotEvent : ServiceEvent
    {
        public BfKey MachineId { get; set; }

        [JsonConstructor]
        public StopRobotEvent(BfKey machineId) => MachineId = machineId;
    }
}
