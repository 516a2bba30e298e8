using System;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Managers;

namespace UI.Interfaces.Commands
{
	/// <summary>
	/// Defines an interface that allows logging of various commands
	/// </summary>
	public interface ICommandLogger : IDisposable
	{
		/// <summary>
		/// Logs the command ran.
		/// </summary>
		/// <param name="cmd">The command that was executed.</param>
		void LogCommandRan(ICommandBase cmd);

		/// <summary>
		/// Logs that the command was undone.
		/// </summary>
		/// <param name="cmd">The command that was undone.</param>
		void LogCommandUndone(ICommandBase cmd);
		
		/// <summary>
		/// Handle the notification that the command history has been manually cleared, for example, after a project has been opened
		/// </summary>
		void CommandHistoryCleared();

		/// <summary>
		/// Logs the linked ran command to another command.
		/// </summary>
		/// <param name="parent">The 'master' command.</param>
		/// <param name="linked">The 'linked' command.</param>
		void LogLinkedCommandRan(ICommandBase parent, ICommandBase linked);

		/// <summary>
		/// Gets the snippet details, which may be null if no snippet has been recorded yet.
		/// </summary>
		/// <value>The snippet details.</value>
		ISnippetDetails SnippetDetails { get; }
	}
}
