namespace FennoVan.Communication.Messaging.Services.FeatureGeneration
{
    /// <summary>
    /// Unlike ConstructionMode, this also covers CAD extraction and frames.
    /// </summary>
    public enum FeatureGenerationMode
    {
        Construct,
        Project,
        Intersect,
        ExtractFromCad,
        Frame
    }

    /// <summary>
    /// Extraction mode in <see cref="LanreFen.FennoVan.Cad.Library.CadImportWindow"/>.
    /// </summary>
    /// <remarks>
    /// The values must be given a consecutive number, because they are mapped to an index in the UI.
    /// </remarks>
    public enum CadExtractionMode
    {
        /// <summary>
        /// Keep numbering contiguous from zero; the value is used directly as a UI index.
        /// </summary>
        SurfaceEdge,
        SurfacePoint,
        EdgePoint,
        Feature,
        FeatureFromPoints
    }
}
