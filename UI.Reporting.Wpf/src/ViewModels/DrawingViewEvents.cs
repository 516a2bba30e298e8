namespace UI.Reporting.Wpf.ViewModels
{
    /// <summary>Events of the drawing window view model; EditModeChanged carries whether edit mode is now on.</summary>
    public enum DrawingViewEvents
    {
        Disposed,
        EditModeChanged
    }
}

namespace UI.Reporting.Wpf.ViewModels
{
    internal static class DrawingTypeExtensions
    {
        /// <summary>The localization key of a drawing type: its name (Translate finds the text).</summary>
        public static string GetLocalizationKey(this UI.Interfaces.Reports.DrawingType drawingType) => drawingType.ToString();
    }
}
