/*
 * Event asking for a safe motion to be planned and executed from a starting joint configuration to
 * an end given either as a Cartesian transform or as joints. Each constructor wraps both ends in
 * separate JointMotion objects on the same machine. Two constructors create a new Guid as the safe
 * motion id, and the third takes the id from the caller.
 */
using System;
using FennoVan.Core.Data.Programs.Motions;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Motion;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Communication.Messaging.Services.Planning.SafeMotion
{
    /// <summary>
    /// An event to request the planning and execution of a safe motion.
    /// </summary>
    [Serializable]
    public class PlanAndExecuteSafeMotionEvent : SafeMotionEvent
    {
        public PlanAndExecuteSafeMotionEvent(BfKey machine, JointSet startJointSet, Transform endTransform, IMotionParameters parameters) : base(Guid.NewGuid())
        {
            // The as-cast leaves Parameters null when the supplied parameters are not
            // IJointMotionParameters, including when they are null.
            this.StartMotion = new JointMotion
            {
                JointTarget = startJointSet,
                Machine = machine,
                Parameters = parameters as IJointMotionParameters
            };
            // The end is still a JointMotion, but it sets Transform rather than JointTarget.
            this.EndMotion = new JointMotion
            {
                Transform = endTransform,
                Machine = machine,
                Parameters = parameters as IJointMotionParameters
            };
        }

        public PlanAndExecuteSafeMotionEvent(BfKey machine, JointSet startJointSet, JointSet endJointSet, IMotionParameters parameters) : base(Guid.NewGuid())
        {
            this.StartMotion = new JointMotion
            {
                JointTarget = startJointSet,
                Machine = machine,
                Parameters = parameters as IJointMotionParameters
            };
            this.EndMotion = new JointMotion
            {
                JointTarget = endJointSet,
                Machine = machine,
                Parameters = parameters as IJointMotionParameters
            };
        }

        /// <summary>
        /// Supplying the id lets the caller know it in advance. SafeMotionCompletedEvent carries
        /// the same kind of id, so the two can be matched.
        /// </summary>
        public PlanAndExecuteSafeMotionEvent(Guid safeMotionId, BfKey machine, JointSet startJointSet, JointSet endJointSet, IMotionParameters parameters) : base(safeMotionId)
        {
            this.StartMotion = new JointMotion
            {
                JointTarget = startJointSet,
                Machine = machine,
                Parameters = parameters as IJointMotionParameters
            };
            this.EndMotion = new JointMotion
            {
                JointTarget = endJointSet,
                Machine = machine,
                Parameters = parameters as IJointMotionParameters
            };
        }

        public Motion StartMotion { get; set; }
        public Motion EndMotion { get; set; }
    }
}
