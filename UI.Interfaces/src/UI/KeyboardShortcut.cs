using System;

namespace UI.Interfaces.UI;
public class KeyboardShortcut
{
	public Action Action { get; }
	public Key PrimaryKey { get; }
	public ModifierKeys ModifierKeys { get; }
	public bool TriggerOnPreview { get; }
	public bool TriggerOnKeyUp { get; }

	/// <summary>
	/// Only the action and key are needed (no modifiers by default). By default the shortcut fires on the normal
	/// key-down route: no preview, no key-up.
	/// </summary>
	public KeyboardShortcut(Action action, Key primaryKey, ModifierKeys modifierKeys = ModifierKeys.None, bool triggerOnPreview = false, bool triggerOnKeyUp = false)
	{
		Action = action;
		PrimaryKey = primaryKey;
		ModifierKeys = modifierKeys;
		TriggerOnPreview = triggerOnPreview;
		TriggerOnKeyUp = triggerOnKeyUp;
	}
}
