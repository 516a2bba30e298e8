using LanreFen.FennoVan.Core.Data.Motion;
using LanreFen.FennoVan.Core.Interfaces;

namespace FennoVan.Backend.Common.Turntable
{
    /// <summary>
    /// Implementation of a standard turntable/rotation-based motion command.
    /// </summary>
    public class RotationMotion : IRotationMotion
    {
        /// <summary>
        /// Both values are stored as given, with no null or range check.
        /// </summary>
        public RotationMotion(RotationPosition position, RotationMotionParameters parameters)
        {
            Position = position;
            Parameters = parameters;
        }

        #region IRotationMotion Members

        /// <summary>
        /// Desrired rotation angle of the turntable.
        /// </summary>
        public RotationPosition Position { get; set; }

        /// <summary>
        /// Additional movement parameters that further defines the nature of the requested movement.
        /// </summary>
        public RotationMotionParameters Parameters { get; set; }

        /// <summary>
        /// The combined angle of the internal and external axis positions, in the angle unit of units.
        /// </summary>
        public RotationPosition Convert(RotationPosition internalValues, RotationPosition externalValues, IUnitSystem units)
        {
            return new RotationPosition(units.Convert(internalValues.Angle + externalValues.Angle, LanreFen.FennoVan.Core.Math.Units.UnitType.Angle));
        }

        #endregion

    }

    /// <summary>
    /// Rotation based motion specific data parameters.
    /// </summary>
    public class RotationMotionParameters : IMotionParameters
    {
        /// <summary>
        /// Leaves Velocity and Acceleration at 0 until they are set.
        /// </summary>
        public RotationMotionParameters() { }
        /// <summary>
        /// The constructor's acceleration argument is stored in Acceleration.
        /// </summary>
        public RotationMotionParameters(double velocity, double accelleration)
        {
            Velocity = velocity;
            Acceleration = accelleration;
        }

        #region IMotionParameters Members

        /// <summary>
        /// Movement velocity.
        /// </summary>
        public double Velocity { get; set; }

        /// <summary>
        /// Movement acceleration - only known value for proper motion profile completion.
        /// </summary>
        public double Acceleration { get; set; }

        #endregion
    }
}
