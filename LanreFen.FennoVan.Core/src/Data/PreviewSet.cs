using System;
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Data
{
    /// <summary>
    /// One pose of a motion preview: the joint values and the resulting flange transform.
    /// </summary>
    [Serializable]
    public class PreviewSet
    {
        public PreviewSet() { }

        public PreviewSet(JointSet jointSet, Transform transform)
        {
            JointSet = jointSet;
            Transform = transform;
        }

        public JointSet JointSet { get; set; }
        public Transform Transform { get; set; }
    }
}
