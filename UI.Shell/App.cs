using System.Windows;

namespace UI.Shell
{
	/// <summary>The WPF application: the theme dictionaries the views load, then the main window.</summary>
	public class App : Application
	{
		public App()
		{
			// Until the main window is up (the licence check's dialogs come first), only the start ends it.
			ShutdownMode = ShutdownMode.OnExplicitShutdown;
			// The callout templates and fonts the views look up by key; the colour theme is merged by
			// the colour theme manager itself.
			foreach (var dictionary in new[] { "Views/CalloutTemplates.xaml", "Fonts/Fonts.xaml" })
				Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new System.Uri("/UI.WpfCore;component/" + dictionary, System.UriKind.Relative) });
		}
	}
}
