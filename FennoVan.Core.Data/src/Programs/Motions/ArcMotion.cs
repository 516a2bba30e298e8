using System;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Programs.Motions
{
    /// <summary>
    ///     This <see cref="Motion" /> is a <see cref="LinearMotionBase" /> with arc movement including an auxiliary point.
    /// </summary>
    [Serializable]
    public class ArcMotion : LinearMotionBase
    {
        /// <summary>
        ///     Gets or sets the joint target of the auxiliary point the robot moves through.
        /// </summary>
        public JointSet AuxiliaryJointTarget { get; set; }

        /// <summary>
        ///     Gets or sets the transform of the auxiliary point the robot moves through
        /// </summary>
        public Transform Auxiliary { get; set; }
    }
}
