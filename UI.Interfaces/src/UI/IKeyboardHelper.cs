namespace UI.Interfaces.UI
{
    /// <summary>Asks the keyboard which keys are held.</summary>
    public interface IKeyboardHelper
    {
        bool IsModifierKeyPressed(ModifierKeys modifier);

        /// <summary>Turns a key object of the view layer into a <see cref="Key"/>.</summary>
        Key ToKey(object key);
    }

    /// <summary>A stack of keyboard shortcuts, newest searched first (UI.BusinessLogic.Helpers.KeyboardShortcutStack).</summary>
    public interface IKeyboardShortcutStack
    {
        void Push(KeyboardShortcut shortcut);
        void Remove(KeyboardShortcut shortcut);
        KeyboardShortcut GetShortcut(Key key, ModifierKeys modifiers, Key systemKey, bool isPreview, bool isKeyUp);
    }
}
