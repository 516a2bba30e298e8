/*
 * Request for a motion preview of a machine towards either a joint set or a transform target; the
 * reply fills Preview with joint sets. Both constructors sort the motion parameters into the joint
 * slot or the linear slot, and IsLinear reports which one was filled.
 */
using System.Collections.Generic;
using FennoVan.Communication.Channel.Implementation;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging.Services.Reporting;
using FennoVan.Core.Data;
using Common.Logging;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Motion;
using LanreFen.FennoVan.Core.InversionOfControl;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.RequestResponse
{
    [System.Serializable]
    public class RequestMotionPreviewEvent : RequestResponseEvent
    {
        [JsonConstructor]
        public RequestMotionPreviewEvent(JointSet jointSet, BfKey machineId, IMotionParameters parameters)
            : base(System.Guid.NewGuid())
        {
            JointSet    = jointSet;
            MachineId = machineId;

            // Joint parameters are checked first, so parameters implementing both interfaces count
            // as joint; null or any other type leaves both slots null and IsLinear false.
            if (parameters is IJointMotionParameters jointMotionParameters)
            {
                JointParameters = jointMotionParameters;
            }
            else if(parameters is ILinearMotionParameters linearMotionParameters)
            {
                LinearParameters = linearMotionParameters;
            }
        }

        /// <summary>
        /// Takes a transform target instead of a joint set, so JointSet stays null here.
        /// </summary>
        public RequestMotionPreviewEvent(Transform transform, BfKey machineId, IMotionParameters parameters)
            : base(System.Guid.NewGuid())
        {
            Transform = transform;
            MachineId = machineId;

            if (parameters is IJointMotionParameters jointMotionParameters)
            {
                JointParameters = jointMotionParameters;
            }
            else if (parameters is ILinearMotionParameters linearMotionParameters)
            {
                LinearParameters = linearMotionParameters;
            }
        }

        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public List<JointSet> Preview { get; set; } = new List<JointSet>();

        /// <summary>
        /// Derived from LinearParameters, so it is not written to JSON.
        /// </summary>
        [JsonIgnore]
        public bool IsLinear => LinearParameters != null;

        public JointSet JointSet { get; set; }

        public Transform Transform { get; set; }

        public BfKey MachineId { get; set; }

        public ILinearMotionParameters LinearParameters { get; set; }

        public IJointMotionParameters JointParameters { get; set; }
    }
}
