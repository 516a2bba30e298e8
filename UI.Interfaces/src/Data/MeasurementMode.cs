namespace UI.Interfaces.Data
{
    /// <summary>
    /// How do we progress measurements?
    /// </summary>
    public enum MeasurementMode
    {
        /// <summary>
        /// Press once, get one measurement.
        /// </summary>
        /// <remarks>
        /// Scanners behave like multiple measurement in PM.
        /// </remarks>
        Manual,

        /// <summary>
        /// Press to begin, ignore button state, wait for a stop command.
        /// </summary>
        Multiple
    }
}
