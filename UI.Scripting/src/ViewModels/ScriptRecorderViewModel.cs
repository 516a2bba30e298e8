/*
 * Window that shows recorded script snippets and keeps the static command-logging flag on for as
 * long as it is loaded, switching it off again on unload.
 */
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Scripting.Models;

namespace UI.Scripting.ViewModels
{
	public class ScriptRecorderViewModel : ViewBoss
	{
		private readonly string _language;
		private SnippetDetails _snippets;

		public SnippetDetails Snippets
		{
			get => _snippets;
			set
			{
				if (value == _snippets)
					return;
				_snippets = value;
				RaisePropertyChanged(nameof(Snippets));
			}
		}

		public ScriptRecorderViewModel(SnippetDetails details, string language = "Python") : base(new WindowParameters(null, false, null, true, false), null, true, true, true, true, null)
		{
			_language = language;
			Snippets = details;
		}

		/// <summary>
		/// With the default language the title reads the Script_Recorder text followed by "
		/// (Python)".
		/// </summary>
		public override string Title => Strings.Script_Recorder + " (" + _language + ")";

		public override void Load(UI.Interfaces.UI.IGarsaliaWindow window = null)
		{
			// Set before the base Load here and cleared before the base Unload below.
			BusinessLogic.Facade.CommandQueueItem.LogCommands = true;
			base.Load(window);
		}

		public override void Unload()
		{
			BusinessLogic.Facade.CommandQueueItem.LogCommands = false;
			base.Unload();
		}
	}
}
