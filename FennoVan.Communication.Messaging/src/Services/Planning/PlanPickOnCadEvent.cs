/*
 * Planning event asking for a motion to a target Transform picked on CAD, for a given machine,
 * tool and sensor.
 */
using Newtonsoft.Json;
using System;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Communication.Messaging.Services.Planning
{
    [Serializable]
    public class PlanPickOnCadEvent : ServiceEvent, IPlanningEvent
    {
        /// <summary>
        /// Json.NET pairs constructor parameters with JSON properties by name. The targetInfo
        /// parameter matches TargetInfo, while the three keys are restored afterwards through their
        /// public setters.
        /// </summary>
        [JsonConstructor]
        public PlanPickOnCadEvent(BfKey machineId, BfKey toolId, BfKey sensorId, Transform targetInfo)
        {
            Machine = machineId;
            Tool = toolId;
            Sensor = sensorId;
            TargetInfo = targetInfo;
        }

        public BfKey Machine { get; set; }
        public BfKey Tool { get; set; }
        public BfKey Sensor { get; set; }
        public Transform TargetInfo { get; set; }
    }
}
