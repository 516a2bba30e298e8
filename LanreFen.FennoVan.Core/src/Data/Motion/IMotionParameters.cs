using System;
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Data.Motion
{
    /// <summary>
    /// Parameters of a motion; each kind (joint, linear, rotation) adds its own.
    /// </summary>
    public interface IMotionParameters
    {
    }

    /// <summary>
    /// Position of a rotation axis (turntable): the angle in radians.
    /// </summary>
    [Serializable]
    public class RotationPosition
    {
        public RotationPosition() { }

        public RotationPosition(double angle)
        {
            Angle = angle;
        }

        public double Angle { get; set; }
    }
}
