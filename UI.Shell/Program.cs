using System;
using System.Runtime.CompilerServices;
using GARSALIA.Logging;

namespace UI.Shell
{
	/// <summary>
	/// The program's start: the Bootstrapper (plain code, runs anywhere), then the WPF window.
	/// </summary>
	public static class Program
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("Program");

		[STAThread]
		public static int Main(string[] args)
		{
			var bootstrapper = new Bootstrapper();
			if (!bootstrapper.Run(args))
				return 1;
			try
			{
				return ShowWindow(bootstrapper);
			}
			catch (Exception e) when (e is TypeLoadException || e is System.IO.FileNotFoundException || e is MissingMethodException)
			{
				// Where WPF is not there (Mono), the start ends after the Bootstrapper.
				logger.Warn("The window cannot open here: " + e.Message);
				bootstrapper.Shutdown();
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static int ShowWindow(Bootstrapper bootstrapper)
		{
			var app = new App();
			app.Exit += (s, e) => bootstrapper.Shutdown();
			return app.Run(new MainWindow());
		}
	}
}
