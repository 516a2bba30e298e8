using System.Windows;

namespace UI.Shell
{
	/// <summary>The WPF application: the theme dictionaries the views load, then the main window.</summary>
	public class App : Application
	{
		public App()
		{
			ShutdownMode = ShutdownMode.OnMainWindowClose;
		}
	}
}
