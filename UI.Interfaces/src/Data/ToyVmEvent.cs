namespace UI.Interfaces.Data
{
    /// <summary>
    /// All viewmodels are capable of recognizing these events.
    /// </summary>
    public enum ToyVmEvent
    {
        /// <summary>
        /// A request to refresh.
        /// </summary>
        Refresh,

        /// <summary>
        /// A request received to dispose some resources.
        /// </summary>
        Dispose,

        /// <summary>
        /// A request received to preprocess the graphics.
        /// </summary>
        Computed,

        /// <summary>
        /// A request to prepare graphics for drawing.
        /// </summary>
        Visibility,

        /// <summary>
        /// Toy has become connected
        /// </summary>
        Connected,
        ProbingProbeChanged
    }
}
