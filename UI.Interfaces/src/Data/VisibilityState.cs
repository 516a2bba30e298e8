namespace UI.Interfaces.Data
{
    /// <summary>
    /// Describes the current visibility state of an item.
    /// </summary>
    public enum VisibilityState
    {
        /// <summary>
        /// Item is visible.
        /// </summary>
        Visible,

        /// <summary>
        /// The item is hidden as a result of a hidden ancestor.
        /// </summary>
        AncestorHidden,

        /// <summary>
        /// Item is hidden.
        /// </summary>
        Hidden,

        /// <summary>
        /// The item was hidden automatically.
        /// </summary>
        AutoHidden,

        /// <summary>
        /// The item is not applicable.
        /// </summary>
        NotApplicable,
        HiddenWithChildren,
        ImplicitlyShown,
        PartiallyVisible,
        VisibleButLocked
    }
}
