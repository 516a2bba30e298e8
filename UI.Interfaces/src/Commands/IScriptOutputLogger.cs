using System;

namespace UI.Interfaces.Commands
{
	/// <summary>
	/// Defines an interface that classes that need a provider for holding onto *their* text output use.
	/// </summary>
	public interface IScriptOutputLogger
	{
		/// <summary>
		/// Log a normal message to user.
		/// </summary>
		/// <param name="message">The message.</param>
		void Log(string message);

		/// <summary>
		/// Logs an error message and specifically adds the error exception information
		/// to the internal output message.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="ex">The ex.</param>
		void Error(string message, Exception ex);

		/// <summary>
		/// Where logged text is sent for display to the user.
		/// </summary>
		ISupportScriptOutput Receiver { get; set; }
	}
}
