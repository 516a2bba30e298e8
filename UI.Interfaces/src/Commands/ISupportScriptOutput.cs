namespace UI.Interfaces.Commands
{
	/// <summary>
	/// Defines a bit of functionality where logging is allowed and the providing results of said logging should
	/// be shown to the user.
	/// </summary>
	public interface ISupportScriptOutput
	{
		/// <summary>
		/// Text accumulated from a run, shown to the user.
		/// </summary>
		string ExecutionOutput { get; set; }
	}
}
