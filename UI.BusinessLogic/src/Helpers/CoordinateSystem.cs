namespace UI.BusinessLogic.Helpers
{
    /// <summary>
    /// The coordinate system
    /// </summary>
    public enum CoordinateSystem
    {
        /// <summary>
        /// The cartesian
        /// </summary>
        Cartesian,

        /// <summary>
        /// The cylindrical
        /// </summary>
        Cylindrical
    }
}
