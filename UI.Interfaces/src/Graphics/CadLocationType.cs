namespace UI.Interfaces.Graphics
{
    /// <summary>
    /// Enumeration of supported CAD location types.
    /// </summary>
    public enum CadLocationType
    {
        /// <summary>
        /// Marker should be a Bullseye
        /// </summary>
        Bullseye,

        /// <summary>
        /// Marker should be a target
        /// </summary>
        Target,

        /// <summary>
        /// Marker should be a vector suitable for checking flush and gap.
        /// </summary>
        Vector,

        /// <summary>
        /// Marker should be a splat
        /// </summary>
        Splat,
        Point
    }
}
