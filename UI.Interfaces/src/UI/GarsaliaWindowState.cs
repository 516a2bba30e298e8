namespace UI.Interfaces.UI
{
    /// <summary>How a dialog's window is shown.</summary>
    public enum GarsaliaWindowState
    {
        Normal,
        Minimized,
        Maximized
    }
}
