using System;
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Data
{
    /// <summary>
    /// State of a machine: its joint values and the resulting flange transform.
    /// </summary>
    [Serializable]
    public class Pose
    {
        public Pose() { }

        public Pose(JointSet joints, Transform transform)
        {
            Joints = joints;
            Transform = transform;
        }

        public JointSet Joints { get; set; }
        public Transform Transform { get; set; }
    }
}
