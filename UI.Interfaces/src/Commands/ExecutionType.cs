namespace UI.Interfaces.Commands
{
/// <summary>
/// An enumeration of the types of execution a command can do, we log any in
/// the enumeration, doing or undoing or redoing.
/// </summary>
public enum ExecutionType
{
	/// <summary>
	/// Which of the three paths a logged command ran through.
	/// </summary>
	Execute,
	Undo,
	Redo
}
}
