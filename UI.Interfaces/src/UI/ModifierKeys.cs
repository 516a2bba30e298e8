using System;

namespace UI.Interfaces.UI
{
    /// <summary>Modifier keys held down; the numbers are those of System.Windows.Input.ModifierKeys.</summary>
    [Flags]
    public enum ModifierKeys
    {
        None = 0,
        Alt = 1,
        Control = 2,
        Shift = 4
    }
}
