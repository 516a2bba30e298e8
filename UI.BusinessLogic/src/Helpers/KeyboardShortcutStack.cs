using System.Collections.Generic;
using System.Linq;
using UI.Interfaces.UI;

namespace UI.BusinessLogic.Helpers
{
    /// <summary>
    /// Implementation of keyboard shortcut stack
    /// </summary>
    public class KeyboardShortcutStack : IKeyboardShortcutStack
    {
        private readonly List<KeyboardShortcut> shortcuts = new List<KeyboardShortcut>();

        /// <summary>
        /// Push a shortcut onto the top of the stack (searched first)
        /// </summary>
        /// <param name="shortcut">The shortcut.</param>
        public void Push(KeyboardShortcut shortcut)
        {
            // Inserting at index 0 makes the newest entry the first one found by GetShortcut.
            shortcuts.Insert(0, shortcut);
        }

        /// <summary>
        /// Remove a shortcut from the stack
        /// </summary>
        /// <param name="shortcut">The shortcut to remove</param>
        public void Remove(KeyboardShortcut shortcut)
        {
            // Only the first equal entry, the most recently pushed, is removed; a shortcut pushed
            // twice stays in the stack once.
            shortcuts.Remove(shortcut);
        }

        /// <summary>
        /// Gets a shortcut from the stack.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="modifiers">The modifier keys.</param>
        /// <param name="systemKey">The system key, used when the key is the system key.</param>
        /// <param name="isPreview">if set to <c>true</c> [is preview].</param>
        /// <param name="isKeyUp">if set to <c>true</c> [is key up].</param>
        /// <returns></returns>
        public KeyboardShortcut GetShortcut(Key key, ModifierKeys modifiers, Key systemKey, bool isPreview = false, bool isKeyUp = false)
        {
            // Key.System is replaced by systemKey before matching. All four conditions must match
            // exactly, and null is returned when none does.
            return shortcuts.FirstOrDefault(s => s.PrimaryKey == (key == Key.System ? systemKey : key) &&
                                                 s.ModifierKeys == modifiers &&
                                                 s.TriggerOnPreview == isPreview &&
                                                 s.TriggerOnKeyUp == isKeyUp);
        }
    }
}
