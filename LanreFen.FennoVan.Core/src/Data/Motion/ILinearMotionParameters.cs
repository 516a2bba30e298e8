namespace LanreFen.FennoVan.Core.Data.Motion
{
    public interface ILinearMotionParameters : IMotionParameters
    {
        /// <summary>
        /// Translation Velocity [mm/s]
        /// </summary>
        double Velocity { get; set; }

        /// <summary>
        /// Translation Acceleration [mm/s²]
        /// </summary>
        double Acceleration { get; set; }

        /// <summary>
        /// Orientation Velocity [rad/s]
        /// </summary>
        double OriVelocity { get; set; }

        /// <summary>
        /// Orientation Acceleration [rad/s²]
        /// </summary>
        double OriAcceleration { get; set; }

        /// <summary>
        /// The approximation gets the perimeter. That allows the robot to not stop
        /// </summary>
        double Approximation { get; set; }
        /// <summary>
        /// The clone lets parameters be changed independently of the motion that owns them.
        /// </summary>
        ILinearMotionParameters Clone();
    }
}
