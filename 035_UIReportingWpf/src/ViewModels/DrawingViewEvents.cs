namespace UI.Reporting.Wpf.ViewModels
{
    /// <summary>Events of the drawing window view model; EditModeChanged carries whether edit mode is now on.</summary>
    public enum DrawingViewEvents
    {
        Disposed,
        EditModeChanged
    }
}
