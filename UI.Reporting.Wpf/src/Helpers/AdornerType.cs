namespace UI.Reporting.Wpf.Helpers
{
    /// <summary>
    /// Which handles a drawing item wrapper shows when it is edited: resize and rotate thumbs, only
    /// one of the two, or the two end points of a line.
    /// </summary>
    public enum AdornerType
    {
        ResizeAndRotate,
        ResizeOnly,
        RotateOnly,
        TwoPoints
    }

    /// <summary>Events of the drawing selection manager.</summary>
    public enum DrawingSelectionEvents
    {
        Disposed,
        SelectionChanged
    }
}
