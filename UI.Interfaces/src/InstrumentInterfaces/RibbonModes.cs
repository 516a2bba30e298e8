namespace UI.Interfaces.InstrumentInterfaces
{
    /// <summary>
    /// The mode the ribbon is in.
    /// </summary>
    public enum RibbonModes : int
    {
        /// <summary>
        /// User is working with a model.
        /// </summary>
        CAD = 0,

        /// <summary>
        /// User is working with an instrument.
        /// </summary>
        Instrument = 1,

        /// <summary>
        /// User is working with comparisons.
        /// </summary>
        Alignment = 2,

        /// <summary>
        /// User is working with Clouds or Zones.
        /// </summary>
        Features = 3,

        /// <summary>
        /// User is stepping up into analysis.
        /// </summary>
        Analysis = 4,

        /// <summary>
        /// User is working with automation.
        /// </summary>
        Automation = 5,

        /// <summary>
        /// User is working with polish/report flavors.
        /// </summary>
        Reporting = 6
    }
}
