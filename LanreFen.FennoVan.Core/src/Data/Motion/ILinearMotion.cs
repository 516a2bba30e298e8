namespace LanreFen.FennoVan.Core.Data.Motion
{
    /// <summary>
    /// Velocity and acceleration here are absolute, in mm/s and rad/s.
    /// </summary>
    public interface ILinearMotion : IMotion
    {
        /// <summary>
        /// Motion Parameters (Velocity, Acceleration, Approx, etc)
        /// </summary>
        ILinearMotionParameters Parameters { get; }
    }
}
