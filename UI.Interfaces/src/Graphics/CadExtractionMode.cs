namespace UI.Interfaces.Graphics
{
    /// <summary>
    /// Mode specifications for the extraction of a nominal object from any cloud 
    /// CAD.
    /// </summary>
    public enum CadExtractionMode
    {
        /// <summary>
        /// The part's analytic geometry will extracted from a computed 
        /// surface.  The measurements will use the underlying full 
        /// geometries from the support plane for each mesh in the 
        /// selected set.
        /// </summary>
        CadSurface = 0,

        /// <summary>
        /// Same as <see cref="CadExtractionMode.CadSurface"/>, except that the 
        /// measurement points will come from the vertices of the CAD.
        /// </summary>
        CadSurfacePoints = 1,

        /// <summary>
        /// The geometry of the part will be computed for each mesh
        /// in the selection.  The measurement points will be the
        /// edge vertices that define the boundaries of the meshes.
        /// </summary>
        CadEdgePoints = 2,

        /// <summary>
        /// The points contained in the meshes of the selection will 
        /// be used to construct a new nominal geometry.  Measurement
        /// points will come from the original CAD, and not the generated
        /// geometry from these cad items.
        /// </summary>
        NominalGeometryFromPoints = 3,

        /// <summary>
        /// Extract from the topological descriptions of CAD
        /// </summary>
        CadGeneralSurface = 4,

        /// <summary>
        /// No nominal is extracted from CAD.
        /// </summary>
        Disabled,
        Vertex
    }
}
