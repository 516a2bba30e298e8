namespace UI.Interfaces.UI
{
    /// <summary>A window of the application (UI.WpfCore.WindowSupport.GarsaliaWindow), handed to dialogs as their owner.</summary>
    public interface IGarsaliaWindow
    {
        /// <summary>Shortcuts that apply while this window has focus.</summary>
        IKeyboardShortcutStack WindowShortcuts { get; }
    }
}
