namespace UI.Interfaces.Commands
{
	/// <summary>The script recorded from the commands run (UI.Scripting.Models.SnippetDetails).</summary>
	public interface ISnippetDetails
	{
		string SnippetsString { get; }
	}
}
