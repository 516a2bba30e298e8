using System.Composition;
using System.Windows.Input;
using UI.BusinessLogic;
using UI.Interfaces.UI;
using Key = UI.Interfaces.UI.Key;
using ModifierKeys = UI.Interfaces.UI.ModifierKeys;

namespace UI.WpfCore.Services
{
    /// <summary>
    /// Runs keyboard shortcuts for WPF key events: the window's own stack first, then the
    /// application-wide shortcuts.
    /// </summary>
    public static class KeyboardService
    {
        /// <summary>
        /// The UI.Interfaces key for a WPF key (both enums use the same numbers).
        /// </summary>
        public static Key ConvertToKey(System.Windows.Input.Key key) => (Key)(int)key;

        /// <summary>
        /// Runs the first matching shortcut and marks the event handled. Returns whether one ran.
        /// </summary>
        public static bool HandleKeyEvent(KeyEventArgs e, bool isPreview = false, bool isKeyUp = false, IKeyboardShortcutStack shortcutStack = null)
        {
            var key = ConvertToKey(e.Key);
            var systemKey = ConvertToKey(e.SystemKey);
            var modifiers = (ModifierKeys)(int)Keyboard.Modifiers;
            var shortcut = shortcutStack?.GetShortcut(key, modifiers, systemKey, isPreview, isKeyUp)
                           ?? KeyboardShortcuts.ApplicationShortcuts.GetShortcut(key, modifiers, systemKey, isPreview, isKeyUp);
            if (shortcut == null)
                return false;
            shortcut.Action?.Invoke();
            e.Handled = true;
            return true;
        }
    }

    /// <summary>
    /// The keyboard state for code that does not reference WPF.
    /// </summary>
    [Export(typeof(IKeyboardHelper))]
    [Shared]
    public class KeyboardHelper : IKeyboardHelper
    {
        public bool IsModifierKeyPressed(ModifierKeys modifier) => (Keyboard.Modifiers & (System.Windows.Input.ModifierKeys)(int)modifier) != 0;

        public Key ToKey(object key) => key is System.Windows.Input.Key wpfKey ? KeyboardService.ConvertToKey(wpfKey) : (Key)key;
    }
}
