using System.Windows;
using System.Windows.Controls;

namespace UI.Shell
{
	/// <summary>The main window; the body the views are placed in is "MainShellBody".</summary>
	public class MainWindow : Window
	{
		public MainWindow()
		{
			Title = "Metrology";
			Width = 1280;
			Height = 800;
			Content = new DockPanel { Name = "MainShellBody" };
		}
	}
}
