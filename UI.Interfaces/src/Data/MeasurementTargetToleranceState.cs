namespace UI.Interfaces.Data
{
    /// <summary>
    /// The scope of a measurement target's current context 
    /// relating to count, tolerance, and toy type.
    /// </summary>
    public enum MeasurementTargetToleranceState
    {
        /// <summary>
        /// The state is unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// Target has no tolerance and no measurements.
        /// </summary>
        NoTolNoMeasurements,

        /// <summary>
        /// Target has a tolerance but no measurements.
        /// </summary>
        TolNoMeasurements,

        /// <summary>
        /// Target has insufficient measurements.
        /// </summary>
        TolInsufficientMeasurements,

        /// <summary>
        /// Target has enough measurements and they are all in tolerance.
        /// </summary>
        InTolerance,

        /// <summary>
        /// Target has enough points and they are not in tolerance.
        /// </summary>
        OutOfTolerance,

        /// <summary>
        /// Target has measurements but no tolerance.
        /// </summary>
        MeasurementsNoTol
    }
}
