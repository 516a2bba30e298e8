namespace UI.Interfaces.Data
{
    /// <summary>
    /// An options enum that describes open or close.
    /// </summary>
    public enum OpenOrCloseOption
    {
        /// <summary>
        /// Open
        /// </summary>
        Open,

        /// <summary>
        /// Close
        /// </summary>
        Close
    }
}
