namespace LanreFen.FennoVan.Core.Data.Machines
{
    /// <summary>
    /// Moving is the zero value, so an uninitialised state reads as Moving and never as Idle.
    /// </summary>
    public enum MachineMotionState
    {
        /// <summary>
        /// Machine is moving (from user or from process)
        /// </summary>
        Moving,
        /// <summary>
        /// Machine is not moving and is docile
        /// </summary>
        Idle,
        /// <summary>
        /// Machine is in error status
        /// </summary>
        Error
    }
}
