using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using GARSALIA.Logging;

namespace UI.Shell
{
	/// <summary>
	/// The program's start: the Bootstrapper (plain code, runs anywhere), with the WPF window
	/// where WPF is there.
	/// </summary>
	public static class Program
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("Program");

		[STAThread]
		public static int Main(string[] args)
		{
			if (Bootstrapper.WindowCanOpen)
				return ShowWindow(args);

			// Where WPF is not there (Mono), the start runs without the window.
			logger.Warn("The window cannot open here (no WPF)");
			var bootstrapper = new Bootstrapper();
			if (!bootstrapper.Run(args).GetAwaiter().GetResult())
				return 1;
			bootstrapper.Shutdown().GetAwaiter().GetResult();
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static int ShowWindow(string[] args)
		{
			var app = new App();
			app.Startup += async (s, e) =>
			{
				// Made on the window's thread, so that the parts' dispatcher is the window's.
				var bootstrapper = new Bootstrapper();
				if (!await bootstrapper.Run(args, () => ShowMainWindow(app)))
					app.Shutdown(1);
			};
			return app.Run();
		}

		/// <summary>Shows the main window; done when it has loaded.</summary>
		private static Task ShowMainWindow(App app)
		{
			var loaded = new TaskCompletionSource<bool>();
			var window = new MainWindow();
			window.Loaded += (s, e) => loaded.TrySetResult(true);
			app.MainWindow = window;
			app.ShutdownMode = ShutdownMode.OnMainWindowClose;
			window.Show();
			return loaded.Task;
		}
	}
}
