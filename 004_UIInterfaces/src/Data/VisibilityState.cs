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
        AlwaysHidden,
        AlwaysShow,
        Browser,
        CollectionItem,
        Complete,
        Everything,
        Excluded,
        Grayed,
        HUD,
        HiddenAbsolute,
        HiddenEverywhere,
        HiddenWithChildren,
        HideByDefault,
        ImplicitlyHidden,
        ImplicitlyShown,
        InStageAutoAddToStageUserCanToggle,
        Invalid,
        Locked,
        MetrologyStationEditor,
        Mixed,
        None,
        Off,
        On,
        PartiallyHidden,
        PartiallyVisible,
        ShowByDefault,
        ShowText,
        ShownButAncestorsDisabled,
        ShownButAncestorsHidden,
        Translucent,
        VMV_OnInitialDataTablePopulate,
        VisibleBW,
        VisibleButLocked,
        VisibleOnly
    }
}
