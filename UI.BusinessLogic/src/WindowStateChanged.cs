namespace UI.BusinessLogic
{
    /// <summary>
    /// An enumeration that state whether a window is open or closed.
    /// </summary>
    public enum WindowStateChanged
    {
        /// <summary>
        /// The window opened
        /// </summary>
        WindowOpened,

        /// <summary>
        /// The window closed
        /// </summary>
        WindowClosed
    }
}
