using System;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Programs.Motions
{
    /// <summary>
    ///     This <see cref="Motion" /> is a <see cref="LinearMotionBase" /> with circle movement.
    /// </summary>
    [Serializable]
    public class CircleMotion : LinearMotionBase
    {
        /// <summary>
        ///     Gets or sets the center point of the circle the robot moves through.
        /// </summary>
        public Point CircleCenter { get; set; }

        /// <summary>
        ///     Gets or sets the direction the robot moves through the circle.
        /// </summary>
        public NormalVector CircleNormal { get; set; }
    }
}
