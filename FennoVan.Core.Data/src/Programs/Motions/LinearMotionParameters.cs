using System;
using LanreFen.FennoVan.Core.Data.Motion;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Programs.Motions
{
    /// <summary>
    ///     This class contains all the parameters used by a <see cref="LinearMotionBase" />
    /// </summary>
    [Serializable]
    public class LinearMotionParameters : ILinearMotionParameters
    {
        /// <summary>
        ///     Gets or sets the tool speed in mm/sec
        /// </summary>
        public double Velocity { get; set; } = 500;

        /// <summary>
        ///     Gets or sets the acceleration in mm/sec^2
        /// </summary>
        public double Acceleration { get; set; } = 10000;

        /// <summary>
        ///     Gets or sets the rotational velocity in rad/sec
        /// </summary>
        public double OriVelocity { get; set; } = System.Math.PI;

        /// <summary>
        ///     Gets or sets the rotational acceleration in rad/sec^2
        /// </summary>
        public double OriAcceleration { get; set; } = 10.0f * System.Math.PI;

        /// <summary>
        ///     Gets or sets the approximation value. Only used when executing a program.
        /// </summary>
        public double Approximation { get; set; }

        /// <summary>
        ///     Provides a clone interface to this object type
        /// </summary>
        /// <returns>A clone of this LinearMotionParametersClone</returns>
        public ILinearMotionParameters Clone() =>
                new LinearMotionParameters
                {
                    Velocity = Velocity,
                    Acceleration = Acceleration,
                    OriVelocity = OriVelocity,
                    OriAcceleration = OriAcceleration,
                    Approximation = Approximation
                };
    }
}
