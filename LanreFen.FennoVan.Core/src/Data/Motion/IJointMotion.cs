namespace LanreFen.FennoVan.Core.Data.Motion
{
    /// <summary>
    /// Joint motions use percentage parameters, not the absolute units used by linear motions.
    /// </summary>
    public interface IJointMotion : IMotion
    {
        /// <summary>
        /// Motion Parameters (Velocity, Acceleration, Approx, etc)
        /// </summary>
        IJointMotionParameters Parameters { get; }
    }
}
