using UI.BusinessLogic.Helpers;

namespace UI.BusinessLogic
{
    /// <summary>
    /// Defines "static" access to any keyboard shortcuts that various components
    /// might like to use.
    /// </summary>
    public static class KeyboardShortcuts
    {
        /// <summary>
        /// The <see cref="KeyboardShortcutStack"/> that is used to coordinate repeating
        /// actions like pressing the 'up' button.
        /// </summary>
        public static readonly KeyboardShortcutStack ApplicationShortcuts = new KeyboardShortcutStack();
    }
}
