using System;

namespace UI.Interfaces.Commands.Base;

/// <summary>
/// Used by <see cref="CommandExtensionMethods"/> to throw an exception with the command
/// attached so any exception handlers can see what 'failed'
/// </summary>
/// <remarks>
/// I realize the entire concept of throwing exceptions to handle normal logic flow is not a great pattern,
/// but I'm not going to do a refactor of all facade and command code to do it any other way right now.
/// </remarks>
public class CommandFailureException_old : Exception
{
	/// <summary>
	/// The command that failed, so a handler can inspect or report it.
	/// </summary>
	public ICommandBase Command { get; set; }

	public CommandFailureException_old(ICommandBase cmd, string message) : base(message)
	{
		Command = cmd;
	}
}
