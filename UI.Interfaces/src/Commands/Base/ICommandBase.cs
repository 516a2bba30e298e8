using System;
using System.Threading.Tasks;
using UI.Interfaces.Dialogs;
using UI.Interfaces.Data;

namespace UI.Interfaces.Commands.Base
{
	/// <summary>
	/// Interface definition of a 'Command' base in the application.  Commands are supposed to return a "Result" when they
	/// completedly successfully or not (hence the "LastResult" property).
	///
	/// We also try to provide some basic implementation for classes that claim to be nested (such as SnipBuilders) with the NestedCommands
	/// field.
	///
	/// All commands are supposed to provide a public goto method to run themselves (Run), as well as a public do-do..and un-do-do
	/// if relevant (Do(/Undo)).
	/// </summary>
	/// <example>
	/// Sprinkle me with 'C's then add for witches and Bens.
	/// </example>
	public interface ICommandBase : IBlockSweeps, IDisposable, IStatusMessage
	{
		/// <summary>
		/// Executes the redo-able part of the command required to fully execute it.
		/// </summary>
		Task Do();

		/// <summary>
		/// Undoes the command.
		/// </summary>
		Task Undo();

		/// <summary>
		/// Redoes the command.
		/// </summary>
		Task Redo();

		/// <summary>
		/// Prepares the air to step into the facade array in preparation for a 'Run'.
		/// </summary>
		Task Run();

		/// <summary>
		/// Runs just DO in a command (for the run no-record case)
		/// </summary>
		Task RunDoOnly();

		/// <summary>
		/// Gets or sets the last result of doing the command
		/// </summary>
		bool LastResult { get; set; }

		/// <summary>
		/// Gets or sets the last exception that was thrown (if any) when we were doing the command.
		/// </summary>
		Exception LastException { get; set; }

		/// <summary>
		/// Gets or sets whether this command was doable or not (some IsIllegal exceptions will set it)
		/// </summary>
		bool CanUndo { get; set; }

		/// <summary>
		/// Gets or sets the facade this command is bound to.
		/// </summary>
		IFacade Facade { get; set; }

		/// <summary>
		/// Gets or sets the command runner that is running the command.
		/// </summary>
		ICommandRunner Runner { get; set; }

		/// <summary>
		/// Gets or sets the last start.
		/// </summary>
		DateTime LastStart { get; set; }
		/// <summary>
		/// End of the last execution, paired with LastStart.
		/// </summary>
		DateTime LastEnd { get; set; }
		string Description { get; set; }
		GARSALIA.Core.IUpdateProgress ProgressUpdater { get;  }
		IExecutionStatusMessages StatusUpdater { get; }
		/// <summary>
		/// Set per run, so check it for cancellation during long operations.
		/// </summary>
		System.Threading.CancellationTokenSource CancelToken { get; set; }
		/// <summary>
		/// Resource key of the icon shown for this command.
		/// </summary>
		string IconResource { get; }
	}
}
