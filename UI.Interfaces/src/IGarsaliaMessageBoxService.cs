using System;
using UI.Interfaces.Dialogs;
using UI.Interfaces.UI;

namespace UI.Interfaces
{
/// <summary>
/// Dialog service. The three Show methods default to centring on the owner window.
/// </summary>
public interface IGarsaliaMessageBoxService
{
	/// <summary>
	/// Shows an error version of the message box for the user.
	/// </summary>
	/// <param name="title">This is the normal message window title (typically seen along the top in windows)</param>
	/// <param name="header">This is the larger message header, typically bolded and shown inside of the dialog</param>
	/// <param name="message">The content of the message to be shown to the user</param>
	/// <param name="location">An optional enum of where to place the window at startup</param>
	void ShowError(string title, string header, string message,
		GarsaliaMessageBox.StartupLocation location = GarsaliaMessageBox.StartupLocation.CenterOwner);
	
	/// <summary>
	/// Shows an informational version of the dialog.
	/// </summary>
	/// <param name="title">This is the normal message window title (typically seen along the top in windows)</param>
	/// <param name="header">This is the larger message header, typically bolded and shown inside of the dialog</param>
	/// <param name="message">The content of the message to be shown to the user</param>
	/// <param name="location">An optional enum of where to place the window at startup</param>
	void ShowInformation(string title, string header, string message,
		GarsaliaMessageBox.StartupLocation location = GarsaliaMessageBox.StartupLocation.CenterOwner);

	/// <summary>
	/// Shows an warning version of the dialog.
	/// </summary>
	/// <param name="title">This is the normal message window title (typically seen along the top in windows)</param>
	/// <param name="header">This is the larger message header, typically bolded and shown inside of the dialog</param>
	/// <param name="message">The content of the message to be shown to the user</param>
	/// <param name="location">An optional enum of where to place the window at startup</param>
	void ShowWarning(string title, string header, string message,
		GarsaliaMessageBox.StartupLocation location = GarsaliaMessageBox.StartupLocation.CenterOwner);

	/// <summary>
	/// Shows a dialog built entirely from options and returns the chosen button.
	/// </summary>
	DialogButton ShowCustom(GarsaliaMessageBox options);

	/// <summary>
	/// Event that notifies when we are about to fire the dialog.
	/// </summary>
	/// <remarks>
	/// This is primarily here to allow one off manipulations to the parent window
	/// before opening the message box.
	/// </remarks>
	event EventHandler PreviewShow;
	/// <summary>
	/// Owner used for placement. PreviewShow lets a handler adjust it just before display.
	/// </summary>
	IGarsaliaWindow ParentWindow { get; set; }
}
}
