namespace LanreFen.FennoVan.Core.Data.Motion
{
    /// <summary>
    /// Speed and acceleration here are percentages, not absolute values.
    /// </summary>
    public interface IJointMotionParameters : IMotionParameters
    {
        /// <summary>
        /// Acceleration [%]
        /// </summary>
        double AccelerationPercentage { get; set; }

        /// <summary>
        /// Velocity [%]
        /// </summary>
        double VelocityPercentage { get; set; }

        /// <summary>
        /// The approximation gets the perimeter. That allows the robot to not stop
        /// </summary>
        double Approximation { get; set; }

        /// <summary>
        /// The clone lets a parameter set be changed without touching the motion it came from.
        /// </summary>
        IJointMotionParameters Clone();
    }
}
