namespace LanreFen.FennoVan.Core.StatusObjects
{
    /// <summary>
    /// The categories of reported messages
    /// </summary>
    public enum Category
    {
        /// <summary>Generic metrology issues</summary>
        Metrology,
        /// <summary>Collision related issues</summary>
        Collision,
        /// <summary>Issues pertaining to modelling input checks</summary>
        Modelling,
        /// <summary>Issues pertaining to simulation</summary>
        Simulation,
        /// <summary>Issues pertaining to planning input checks</summary>
        Planning,
        /// <summary>Issues pertaining to metrology input checks</summary>
        Calibration,
        /// <summary>Execution errors</summary>
        Execution,
        /// <summary>General errors that are supposed to be displayed.</summary>
        General,
        /// <summary>RX-255 specifc hardware error messages</summary>
        Hardware,
        /// <summary>RX-255 specifc system error messages</summary>
        System,
        /// <summary>RX-255 specifc UI error messages</summary>
        UI,
        /// <summary>other errors</summary>
        Other
    }

    /// <summary>
    /// Message severity.
    /// </summary>
    public enum Severity
    {
        /// <summary>An error message.</summary>
        Error,
        /// <summary>A warning message.</summary>
        Warning,
        /// <summary>An informative message</summary>
        Info
    }
}
