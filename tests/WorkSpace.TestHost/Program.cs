using System;
using System.Composition.Hosting;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Common.Logging.Simple;
using DryIoc;
using GARSALIA.Data.Metrology;
using GARSALIA.WorkSpace;
using Prism.Events;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;

namespace WorkSpace.TestHost
{
	/// <summary>
	/// Composes the workspace connector as the start does and connects it; the connector reads the
	/// bus from this process's command line. Prints the connector's log and its result. With
	/// "push" and a project file after the bus, the active project (that file, with one circle) is
	/// pushed once connected, and the host waits until the backend ends the link.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			LogManager.Adapter = new ConsoleOutLoggerFactoryAdapter(LogLevel.Info, false, false, false, null);
			var connector = new ContainerConfiguration().WithAssembly(Assembly.Load("WorkSpace.FennoVan"))
				.CreateContainer().GetExport<IWorkSpaceConnect>();
			var push = args.Length > 4 && args[3] == "push";
			var facade = push ? StartProject(args[4]).Result : null;
			if (push)
				DryCannoli.DryContainer.RegisterInstance(connector);
			var result = connector.Connect().Result;
			Console.WriteLine($"Connect={result} Connected={connector.Connected}");
			if (push && result)
			{
				facade.FennoVanWorkSpaceViewModel.PushAll();
				Console.WriteLine("Pushed");
				var end = DateTime.Now.AddSeconds(30);
				while (connector.Connected && DateTime.Now < end)
					Thread.Sleep(20);
				Console.WriteLine($"Connected={connector.Connected}");
			}
			return 0;
		}

		/// <summary>A facade built as the start builds it, made the active one the integrator reads.</summary>
		public static async Task<IFacade> StartFacade()
		{
			if (IoC.Current == null)
			{
				DryCannoli.Start();
				DryCannoli.DryContainer.RegisterInstance<IEventAggregator>(new EventAggregator());
				DryCannoli.DryContainer.RegisterInstance<IAppProjectNotify>(new UI.BusinessLogic.AppProjectNotifier());
				DryCannoli.DryContainer.RegisterInstance<IDispatcher>(new ContextDispatcher());
			}
			var facade = new UI.BusinessLogic.Facade.Facade(new MetrologyBuilding(), false);
			facade.SetRootCubby();
			facade.Initialize();
			await facade.WaitForBuildingChangeQueueToCatchUp();
			DryCannoli.DryContainer.RegisterInstance<IFacade>(facade, IfAlreadyRegistered.Replace);
			return facade;
		}

		/// <summary>The active project, with filePath as its file, and a nominal circle in it.</summary>
		private static async Task<IFacade> StartProject(string filePath)
		{
			var facade = await StartFacade();
			facade.FilePath = filePath;
			var create = new UI.BusinessLogic.Commands.CreateConstructionCommand(facade, new CircleBehavior(), true, facade.Building.Root, null, false, "Circle 1", true, true);
			await create.Do();
			((GeometryConstruction)create.FirstNewCubbyCreated.Data).SetNominal(new CircleToy { Name = "Circle 1", Radius = 5 });
			return facade;
		}
	}
}
