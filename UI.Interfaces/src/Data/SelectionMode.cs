namespace UI.Interfaces.Data
{
    /// <summary>
    /// Selection mode enum.
    /// </summary>
    public enum SelectionMode
    {
        /// <summary>
        /// Single Item.
        /// </summary>
        Single,

        /// <summary>
        /// Multiple Like Items.
        /// </summary>
        Multiple,

        /// <summary>
        /// Multiple mixed items.
        /// </summary>
        Extended
    }
}
