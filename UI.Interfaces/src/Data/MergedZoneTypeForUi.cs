namespace UI.Interfaces.Data
{
    /// <summary>
    /// An enumeration of types for statusbar/disambiguator when 
    /// multiple zone types are selected.
    /// </summary>
    public enum MergedZoneTypeForUi
    {
        /// <summary>
        /// Not specified
        /// </summary>
        None,

        /// <summary>
        /// All selected zones are cylindrical.
        /// </summary>
        Cylindrical,

        /// <summary>
        /// All selected zones are planar.
        /// </summary>
        Planar,

        /// <summary>
        /// All the selected zones are spherical
        /// </summary>
        Spherical,

        /// <summary>
        /// At that more than one zone is selected, but the zones are of different UI types.
        /// </summary>
        Surface,
        MZLeftUnbound
    }
}
