namespace LanreFen.FennoVan.Core.Data.Measurements
{
    /// <summary>
    /// Members run from the fewest points to the most, so comparing values orders them by quality.
    /// </summary>
    public enum CopReconstructionMode
    {
        /// <summary>
        /// Fast mode, low number of points (lower quality)
        /// </summary>
        Fast,
        /// <summary>
        /// Regular mode, medium number of points (good quality)
        /// </summary>
        Regular,
        /// <summary>
        /// Fine mode, high number of points (higher quality)
        /// </summary>
        Fine,
        /// <summary>
        /// Very Fine mode, very high number of points (max quality)
        /// </summary>
        VeryFine
    }
}
