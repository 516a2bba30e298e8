using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Motion;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;
using System;

namespace FennoVan.Communication.Messaging.Services.Hardware.Machines
{
    /// <summary>
    /// Event message for Robot Drive
    /// </summary>
    [Serializable]
    public class DriveRobotEvent : ServiceEvent
    {
        /// <summary>
        /// Only one target is set per event: Transform or JointSet. The other one stays at its
        /// default.
        /// </summary>
        public Transform Transform { get; set; }
        public JointSet JointSet { get; set; }
        public BfKey MachineId { get; set; }

        public IMotionParameters MotionParameters { get; set; }

        /// <summary>
        /// Creates a instance of this class, Robot Drive with JointSet
        /// </summary>
        /// <param name="jointSet">JointSet to be driven</param>
        /// <param name="machineId">Machine Id who receive event message</param>
        /// <param name="parameters"></param>
        public DriveRobotEvent(JointSet jointSet, BfKey machineId, IMotionParameters parameters)
        {
            this.JointSet = jointSet;
            this.MachineId = machineId;
            this.MotionParameters = parameters;
        }

        /// <summary>
        /// Creates a instance of this class, Robot Drive with Transform
        /// </summary>
        /// <param name="transform">Transform to be driven</param>
        /// <param name="machineId">Machine Id who receive event message</param>
        /// <param name="parameters"></param>
        public DriveRobotEvent(Transform transform, BfKey machineId, IMotionParameters parameters)
        {
            this.Transform = transform;
            this.MachineId = machineId;
            this.MotionParameters = parameters;
        }
    }
}
