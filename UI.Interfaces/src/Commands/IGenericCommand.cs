using System;
using System.Threading.Tasks;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Dialogs;

namespace UI.Interfaces.Commands
{
	/// <summary>
	/// An interface that describes the IGenericCommand Concerto class.
	/// </summary>
	public interface IGenericCommand : ICommandBase, IDisposable, IStatusMessage, IMayRepresentNestedCommands
	{
		/// <summary>
		/// Gets or sets the on do implementation.
		/// </summary>
		/// <value>
		/// The on do.
		/// </value>
		Func<Task> OnDo { set;}

		/// <summary>
		/// Gets or sets the on undo implementation.
		/// </summary>
		/// <value>
		/// The on undo.
		/// </value>
		Func<Task> OnUndo { set;}

		/// <summary>
		/// Gets or sets a value indicating whether [already done].
		/// </summary>
		/// <value>
		///   <c>true</c> if [already done]; otherwise, <c>false</c>.
		/// </value>
		bool AlreadyDone { set; }

		/// <summary>
		/// Adds a command to the internal nested command list, and, runs it.  This is like a mini-runner.
		/// </summary>
		/// <typeparam name="TType">The type of command to run</typeparam>
		/// <param name="cmd">The command.</param>
		Task<TType> DoCommand<TType>(TType cmd) where TType : ICommandBase;
	}
}
