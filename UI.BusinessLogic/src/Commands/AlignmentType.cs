namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// The alignment type
    /// </summary>
    public enum AlignmentType
    {
        /// <summary>
        /// Align to the left
        /// </summary>
        Left,

        /// <summary>
        /// Align to the center
        /// </summary>
        Center,

        /// <summary>
        /// Align to the right
        /// </summary>
        Right,

        /// <summary>
        /// Align to the top
        /// </summary>
        Top,

        /// <summary>
        /// Align to the middle
        /// </summary>
        Middle,

        /// <summary>
        /// Align to the bottom
        /// </summary>
        Bottom,
    }
}
