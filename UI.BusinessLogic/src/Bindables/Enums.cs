namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// Enum that notes whether min or max limit for given tolerance. 
    /// </summary>
    public enum MaxOrMinLimit
    {
        /// <summary>
        /// The maximum limit
        /// </summary>
        MaxLimit = 0, 
        /// <summary>
        /// The minimum limit
        /// </summary>
        MinLimit = 1
    }

    /// <summary>
    /// The type of tolerance
    /// </summary>
    public enum ToleranceType
    {
        /// <summary>
        /// Length tolerance
        /// </summary>
        Length = 0, 
        /// <summary>
        /// Angle tolerance
        /// </summary>
        Angle = 1
    }
}
