/*
 * Takes the place of the window's message box when the bootstrapper finds no WPF. Each Show method
 * raises PreviewShow, then logs the non-empty parts of the title, header and message as one line,
 * at the level that matches its kind: errors as errors, information as info, warnings and custom
 * boxes as warnings.
 */
using System;
using System.Linq;
using GARSALIA.Logging;
using UI.Interfaces;
using UI.Interfaces.UI;

namespace UI.Shell
{
	/// <summary>
	/// The message box where no window can open (no WPF): each message goes to the log, and the
	/// answer is the box's default button, as if the user had pressed Enter.
	/// </summary>
	public class LogMessageBoxService : IGarsaliaMessageBoxService
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("MessageBox");

		/// <summary>
		/// Raised at the start of every Show method, before the message is logged.
		/// </summary>
		public event EventHandler PreviewShow;

		public IGarsaliaWindow ParentWindow { get; set; }

		public void ShowError(string title, string header, string message, GarsaliaMessageBox.StartupLocation location = GarsaliaMessageBox.StartupLocation.CenterOwner)
		{
			PreviewShow?.Invoke(this, EventArgs.Empty);
			logger.Error(Text(title, header, message));
		}

		public void ShowInformation(string title, string header, string message, GarsaliaMessageBox.StartupLocation location = GarsaliaMessageBox.StartupLocation.CenterOwner)
		{
			PreviewShow?.Invoke(this, EventArgs.Empty);
			logger.Info(Text(title, header, message));
		}

		public void ShowWarning(string title, string header, string message, GarsaliaMessageBox.StartupLocation location = GarsaliaMessageBox.StartupLocation.CenterOwner)
		{
			PreviewShow?.Invoke(this, EventArgs.Empty);
			logger.Warn(Text(title, header, message));
		}

		public UI.Interfaces.Dialogs.DialogButton ShowCustom(GarsaliaMessageBox options)
		{
			PreviewShow?.Invoke(this, EventArgs.Empty);
			logger.Warn(Text(options.Title, options.Header, options.Message));
			// Without a default button, the options' Result is returned as it already stands.
			if (options.DefaultButton.HasValue)
				options.Result = options.DefaultButton.Value;
			return options.Result;
		}

		/// <summary>
		/// Null or empty parts are dropped, so a title of "Save", an empty header and a message of
		/// "Done" give "Save | Done".
		/// </summary>
		private static string Text(string title, string header, string message)
			=> string.Join(" | ", new[] { title, header, message }.Where(t => !string.IsNullOrEmpty(t)));
	}
}
