using System;
using UI.Interfaces.Dialogs;

namespace UI.Interfaces
{
/// <summary>
/// Options object handed to IGarsaliaMessageBoxService.ShowCustom. Each button slot is nullable, so a
/// slot left null can be told apart from one set to a button.
/// </summary>
public class GarsaliaMessageBox
{
	public string Header { get; set; }
	public string Title { get; set; }
	public string Message { get; set; }
	public string IconResource { get; set; }
	private DialogIcon? _type;
	/// <summary>
	/// Only Warning and Stop replace IconResource. Any other value, including null, keeps the
	/// earlier IconResource. Setting IconResource after Type overrides the icon Type chose.
	/// </summary>
	public DialogIcon? Type
	{
		get => _type;
		set
		{
			_type = value;
			switch (value)
			{
				case DialogIcon.Warning:
					IconResource = "ExclamationIconForDialog";
					break;
				case DialogIcon.Stop:
					IconResource =  "StopIconForDialog";
					break;
			}
		}
	}

	public DialogButton? DefaultButton { get; set; }
	public DialogButton? CancelButton { get; set; }

	public DialogButton? RightButton { get; set; }
	/// <summary>
	/// Each shortcut char goes with the button slot of the same position.
	/// </summary>
	public char RightButtonShortcut { get; set; }
	public DialogButton? MiddleButton { get; set; }
	public char MiddleButtonShortcut { get; set; }
	public DialogButton? LeftButton { get; set; }
	public char LeftButtonShortcut { get; set; }

	/// <summary>
	/// DialogButton chosen by the user, returned to the caller.
	/// </summary>
	public DialogButton Result { get; set; }

	public StartupLocation Location { get; set; }

	public enum StartupLocation
	{
		CenterOwner,
		CenterScreen,
		None
	}
}
}
