using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DryIoc;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.CADAlignment.Reshaper;
using GARSALIA.GDT;
using GARSALIA.Meshing.Reshaper;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Fitting.Geometry.PrizMetrik;
using GARSALIA.Logging;
using GARSALIA.WorkSpace;
using GARSALIA.Optimization;
using GARSALIA.Optimization.ExtremeOptimizationMathProvider;
using Prism.Events;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Models;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Scripting.Models;
using UI.Scripting.ViewModels;
using UI.Settings;
using UI.Settings.Base;

namespace UI.Shell
{
	/// <summary>
	/// Sets the program going in the order its parts expect: logging and Globals, the container
	/// behind IoC with every [Export] of the UI.*/GARSALIA.* assemblies and the services nothing
	/// else provides, the providers, the product licence check and, behind it, the program. It
	/// touches no WPF type, so it runs where WPF does not.
	/// </summary>
	public class Bootstrapper
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("Bootstrapper");

		/// <summary>
		/// Whether WPF is there to open the window (not under Mono). Asked by name, so that no WPF
		/// type is touched where there is none.
		/// </summary>
		public static bool WindowCanOpen { get; } = Type.GetType("System.Windows.Window, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") != null;

		private IFacadeManager _facadeManager;
		private AssemblyResolver _assemblyResolver;

		public IContainer Container { get; private set; }

		/// <summary>Logging, Globals and the container; made on the thread the window will run on.</summary>
		public Bootstrapper()
		{
			logger.Info("Starting; settings in " + Globals.SettingsFilePath);
			StartContainer();
		}

		/// <summary>
		/// The providers, then the product licence check; only when it passes, the program
		/// (<see cref="StartProgram"/>). False when the start ends without the program.
		/// </summary>
		public async Task<bool> Run(string[] args, Func<Task> showWindow = null)
		{
			// Started by the FennoVan backend, the command line is its bus (type, then addresses). A
			// restart passes the old process's id; anything else is a project file to open.
			var fennoVanBus = args.Length > 0 && args[0].StartsWith("Communication.ZeroMQ.");
			ApplicationRuntimeState.Instance.StartupFilePath = fennoVanBus ? null : args.FirstOrDefault(a => !int.TryParse(a, out _));
			InstallProviders();
			// The workspace connector reads that bus from the command line; the licence check asks
			// whether it is linked, so it is linked first.
			if (fennoVanBus)
				await Container.Resolve<IWorkSpaceConnect>().Connect();
			var licensing = Container.Resolve<ILicensingManager>();
			if (!await licensing.CheckProductLicense(FennoVanWorkSpace.IsConnected))
			{
				logger.Warn("The product licence check refused: the start ends");
				return false;
			}
			licensing.WarnOfUpcomingExpirations();
			await StartProgram(showWindow);
			// From here an assembly the program cannot find ends it (a file load turns this off).
			_assemblyResolver.ExitOnError = true;
			return true;
		}

		/// <summary>
		/// What the start does behind the licence check: the first facade, the window (when there
		/// is one), the application events its parts wait for, the default instrument.
		/// </summary>
		public async Task StartProgram(Func<Task> showWindow = null)
		{
			_facadeManager = Container.Resolve<IFacadeManager>();
			var status = await _facadeManager.Startup();
			var aggregator = Container.Resolve<IEventAggregator>();
			aggregator.GetEvent<OpenScriptingLogEvent>().Subscribe(
				facade => new ScriptRecorderViewModel((SnippetDetails)facade.CommandLogger.SnippetDetails).ShowAndForget(), true);
			// The title bar (shared) registers the application shortcuts when it is made; the window shows it.
			Container.Resolve<UI.Navigation.ViewModels.TitleBarViewModel>();
			if (showWindow != null)
				await showWindow();
			var notifier = Container.Resolve<IAppProjectNotify>();
			await notifier.FireAppEvent(AppProjectEvent.ApplicationReady, null);
			await notifier.FireAppEvent(AppProjectEvent.PostApplicationReady, null);
			await notifier.FireAppEvent(AppProjectEvent.StartupHasCompleted, null);
			await _facadeManager.StartupInstrument(status);
			logger.Info("Started");
		}

		/// <summary>Where there is no window to close, the program's end: the facades' shutdown.</summary>
		public async Task Shutdown()
		{
			if (_facadeManager != null)
				await _facadeManager.Shutdown();
			logger.Info("Shut down");
		}

		/// <summary>
		/// A close asked for while the program runs (the title bar, the licence service) ends it
		/// through the program's own close; asked for during the start, the start's result ends it.
		/// </summary>
		private Task OnCloseRequested(object payload)
		{
			if (_facadeManager != null)
				new CloseApplicationCommand().CloseTheApp();
			else
				logger.Info("Close asked for during the start");
			return Task.CompletedTask;
		}

		private void StartContainer()
		{
			DryCannoli.Start();
			Container = DryCannoli.DryContainer;
			Container.RegisterInstance<IEventAggregator>(new EventAggregator());
			Container.RegisterInstance<IDispatcher>(new ContextDispatcher());
			Container.RegisterInstance<Prism.Regions.IRegionManager>(new Prism.Regions.RegionManager());
			_assemblyResolver = new AssemblyResolver();
			Container.RegisterInstance<IAssemblyResolver>(_assemblyResolver);
			foreach (var assembly in LoadProgramAssemblies())
				RegisterExports(assembly);
			// Without WPF the window's message box cannot show: messages go to the log.
			if (!WindowCanOpen)
				Container.RegisterInstance<IGarsaliaMessageBoxService>(new LogMessageBoxService(), IfAlreadyRegistered.Replace);
			var notifier = Container.Resolve<IAppProjectNotify>();
			notifier.RegisterAppEvent(AppProjectEvent.RequestApplicationClose, OnCloseRequested);
			// The FennoVan workspace connector's assembly is not named UI.* or GARSALIA.*: its
			// export is composed on its own, so the program's commands find IWorkSpaceConnect.
			var workspace = new System.Composition.Hosting.ContainerConfiguration()
				.WithAssembly(Assembly.Load("WorkSpace.FennoVan")).CreateContainer();
			Container.RegisterInstance<IWorkSpaceConnect>(workspace.GetExport<IWorkSpaceConnect>());
		}

		/// <summary>The engines the parts reach through their provider slots.</summary>
		private void InstallProviders()
		{
			GarsaliaOptimizationMathProviderFactoryInstance.Instance = new MathProviderFactoryExtremeOptimization();
			GeomFitProviderInstance.geomFitProvider = GeomFitProviderFactoryPrizMetrik.GetInstance();
			ProviderStubHub.Translator = Container.Resolve<ITranslate>();
			ProviderStubHub.Entitlement = new UI.BusinessLogic.Managers.EntitlementManager();
			ProviderStubHub.CADImporter = Container.Resolve<ICADImporter>();
			ProviderStubHub.CADAnalysis = Container.Resolve<ICADAnalysis>();
			ProviderStubHub.GDTAnalysis = Container.Resolve<IGDTAnalysis>();
			ProviderStubHub.MeshingOperations = MeshingOperationsFactoryReshaper.GetInstance();
			ProviderStubHub.FeatureExtractionProvider = FeatureExtractionProviderFactoryReshaper.GetInstance();
			ProviderStubHub.CADAlignment = CADAlignmentFactoryReshaper.GetInstance();
			// The point-cloud kernel's licence is activated here; a refusal leaves meshing,
			// extraction and CAD alignment refusing.
			if (!ProviderStubHub.MeshingOperations.Init().Result)
				logger.Warn("Point-cloud kernel licence not active: meshing, feature extraction and CAD alignment are refused");
		}

		/// <summary>
		/// The program's own assemblies beside the start, loaded so that the code that scans loaded
		/// assemblies by name ("UI." or "GARSALIA.") finds them.
		/// </summary>
		private static IEnumerable<Assembly> LoadProgramAssemblies()
		{
			var folder = Path.GetDirectoryName(typeof(Bootstrapper).Assembly.Location);
			foreach (var file in Directory.GetFiles(folder, "*.dll"))
			{
				var name = Path.GetFileNameWithoutExtension(file);
				if (!name.StartsWith("UI.") && !name.StartsWith("GARSALIA."))
					continue;
				Assembly assembly = null;
				try
				{
					assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
				}
				catch (BadImageFormatException)
				{
					// a native library beside the assemblies
				}
				catch (Exception e)
				{
					logger.Warn("Cannot load " + file, e);
				}
				if (assembly != null)
					yield return assembly;
			}
		}

		/// <summary>Each [Export] under its contract type; a [Shared] part as one instance.</summary>
		private void RegisterExports(Assembly assembly)
		{
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				// Types that name what this runtime lacks (WPF under Mono) are left out.
				types = e.Types.Where(t => t != null).ToArray();
			}
			foreach (var type in types.Where(t => t.IsClass && !t.IsAbstract))
			{
				object[] exports;
				try
				{
					exports = type.GetCustomAttributes(typeof(System.Composition.ExportAttribute), false);
					// A part whose fields name what this runtime lacks (WPF under Mono) cannot load.
					if (exports.Length > 0)
						System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				}
				catch (Exception)
				{
					continue;
				}
				bool shared = exports.Length > 0 && type.IsDefined(typeof(System.Composition.SharedAttribute), false);
				// A shared part exported under several contracts is one instance for all of them.
				bool oneForAll = shared && exports.Length > 1;
				if (oneForAll)
					Container.Register(type, type, Reuse.Singleton);
				foreach (System.Composition.ExportAttribute export in exports)
				{
					var contract = export.ContractType ?? type;
					if (!oneForAll)
						Container.Register(contract, type, shared ? Reuse.Singleton : Reuse.Transient);
					else if (contract != type)
						Container.RegisterMapping(contract, type);
					logger.Debug($"Export {type.FullName} as {contract.FullName}");
				}
			}
		}
	}
}
