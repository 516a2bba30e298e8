using UI.Interfaces.Commands.Base;

namespace UI.Interfaces.Commands;

/// <summary>
/// An interface that defines a class that knows how to serialize and deserialize 
/// generic commands.
/// </summary>
public interface IScriptCommandTranslator
{
	/// <summary>
	/// Gets the scripting command.
	/// </summary>
	/// <param name="cmd">The command.</param>
	/// <returns></returns>
	IScriptingCommand GetScriptingCommand(ICommandBase cmd);
}
