namespace UI.Interfaces.Dialogs
{
    /// <summary>
    /// An enumerated list of dialog WPF icons
    /// </summary>
    public enum DialogIcon
    {
        /// <summary>
        /// Unknown icon
        /// </summary>
        UNKNOWN,

        /// <summary>
        /// Warning icon with "!" in a triangle
        /// </summary>
        Warning,

        /// <summary>
        /// Information icon: "i" in a circle
        /// </summary>
        Information,

        /// <summary>
        /// Question icon: "?" in a speech bubble
        /// </summary>
        Question,

        /// <summary>
        /// Alternate warning icon "!" on drawn octagon
        /// </summary>
        Exclamation,

        /// <summary>
        /// Error icon "X" in a red circle
        /// </summary>
        Stop,

        /// <summary>
        /// Error message (the message box service shows it with the stop icon)
        /// </summary>
        Error
    }
}
