using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.Interfaces.Commands
{
	/// <summary>
	/// An interface that defines a marshaling method between a command and an IScriptableCommand.
	/// </summary>
	public interface IScriptingCommand
	{
		/// <summary>
		/// Gets a command from this scripting command.
		/// </summary>
		/// <returns></returns>
		ICommandBase GetCommandFromThis();

		/// <summary>
		/// Sets this from command.
		/// </summary>
		/// <param name="cmd">The command.</param>
		void SetThisFromCommand(ICommandBase cmd);
	}
}
