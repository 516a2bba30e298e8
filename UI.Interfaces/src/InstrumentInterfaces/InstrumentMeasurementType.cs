namespace UI.Interfaces.InstrumentInterfaces
{
    /// <summary>
    /// Measurements that can be made by a plugin.
    /// </summary>
    public enum InstrumentMeasurementType : int
    {
        /// <summary>
        /// The instrument is making a single point measurement.
        /// </summary>
        Point,

        /// <summary>
        /// Collecting points during measurement.
        /// </summary>
        SpatialProbe,

        /// <summary>
        /// Frame based automation.
        /// </summary>
        Frame,

        /// <summary>
        /// Active scanning automation.
        /// </summary>
        Scan,

        /// <summary>
        /// Bundling points together.
        /// </summary>
        Bundle,
        Dimension,
        Probe
    }
}
