namespace LanreFen.FennoVan.Core.Data.Measurements
{
    /// <summary>
    /// The three exposure values belong to separate target kinds; the automatic flag stands beside
    /// them, and whether it replaces them is up to the implementation.
    /// </summary>
    public interface IValnenoMeasurementSettings : IWhiteLightMeasurementSettings
    {
        /// <summary>
        /// Exposure of the surface
        /// </summary>
        double SurfaceExposure { get; set; }
        /// <summary>
        /// Exposure of the features
        /// </summary>
        double FeaturesExposure { get; set; }
        /// <summary>
        /// Exposure of the retro-reflectors
        /// </summary>
        double RetroExposure { get; set; }
        /// <summary>
        /// flag to set if full automatic exposure is going to be used
        /// </summary>
        bool AutomaticExposure { get; set; }
        /// <summary>
        /// mode of the segment/point-cloud reconstruction
        /// </summary>
        CopReconstructionMode CopReconstructionMode { get; set; }
        /// <summary>
        /// selected tile type
        /// </summary>
        TileType TileType { get; set; }
    }
}
