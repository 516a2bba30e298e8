using System;
using System.Composition.Hosting;
using System.Reflection;
using Common.Logging;
using Common.Logging.Simple;
using GARSALIA.WorkSpace;

namespace WorkSpace.TestHost
{
	/// <summary>
	/// Composes the workspace connector as the start does and connects it; the connector reads the
	/// bus from this process's command line. Prints the connector's log and its result.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			LogManager.Adapter = new ConsoleOutLoggerFactoryAdapter(LogLevel.Info, false, false, false, null);
			var connector = new ContainerConfiguration().WithAssembly(Assembly.Load("WorkSpace.FennoVan"))
				.CreateContainer().GetExport<IWorkSpaceConnect>();
			var result = connector.Connect().Result;
			Console.WriteLine($"Connect={result} Connected={connector.Connected}");
			return 0;
		}
	}
}
