namespace UI.Interfaces.InstrumentInterfaces
{
    /// <summary>
    /// Define the capacities of the instrument related to the scanning services.
    /// </summary>
    public enum ScanMode : int
    {
        /// <summary>
        /// No scanning capabilities.
        /// </summary>
        Unavailable = 0,

        /// <summary>
        /// The instrument has scanning capacity.
        /// </summary>
        Available = 1,

        /// <summary>
        /// Scanning is operating presently.
        /// </summary>
        Active = 2
    }
}
