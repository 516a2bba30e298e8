namespace UI.BusinessLogic.DisplayProperties
{
    /// <summary>
    /// An enumeration that defines the unit type of nominal.
    /// </summary>
    public enum UnitType
    {
        /// <summary>
        /// Nominal is without a unit
        /// </summary>
        Unitless,

        /// <summary>
        /// Nominal is in length units
        /// </summary>
        Length,

        /// <summary>
        /// Nominal is in angular units
        /// </summary>
        Angle
    }
}
