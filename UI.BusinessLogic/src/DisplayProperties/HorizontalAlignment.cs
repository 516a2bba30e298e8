namespace UI.BusinessLogic.DisplayProperties
{
    /// <summary>
    /// The horizontal alignment.
    /// </summary>
    public enum HorizontalAlignment
    {
        /// <summary>
        /// The left.
        /// </summary>
        Left,

        /// <summary>
        /// The center.
        /// </summary>
        Center,

        /// <summary>
        /// The right.
        /// </summary>
        Right,

        /// <summary>
        /// The stretch.
        /// </summary>
        Stretch,
    }
}
