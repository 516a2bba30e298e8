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
		}
	}
}
