namespace UI.Interfaces.Commands.Base;

public static class CommandExtensionMethods
{
	/// <summary>
	/// Allows you to assert that an object should not be null, and fail the passed in command with the
	/// passed in message if it is null.
	/// </summary>
	/// <param name="cmd"></param>
	/// <param name="ob"></param>
	/// <param name="message"></param>
	public static void ThrowIfNull(this ICommandBase cmd, object ob, string message = "")
	{
		Assert(cmd, ob != null, message);
	}

	/// <summary>
	/// Allows you to assert that an object should be null, and fail the passed in command with the
	/// passed in message if it is not null.
	/// </summary>
	/// <param name="cmd"></param>
	/// <param name="ob"></param>
	/// <param name="message"></param>
	public static void ThrowIfNotNull(this ICommandBase cmd, object ob, string message = "")
	{
		Assert(cmd, ob == null, message);
	}

	/// <summary>
	/// Allows an extension method style logging of the format:
	/// 
	/// this.Assert(param.someBoolean, "Some Boolean must be true!");
	/// </summary>
	/// <param name="cmd"></param>
	/// <param name="condition"></param>
	/// <param name="message"></param>
	public static void Assert(this ICommandBase cmd, bool condition, string message = "")
	{
		// Any false condition throws, carrying the command and message. That aborts the caller's
		// logic instead of returning.
		if (!condition)
		{
			throw new CommandFailureException_old(cmd, message);
		}
	}
}
