using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
using UI.Injection;

namespace UI.Shell
{
	/// <summary>
	/// Sets the program going in the order its parts expect: logging and Globals, the container
	/// behind IoC with every [Export] of the UI.*/GARSALIA.* assemblies and the services nothing
	/// else provides. It touches no WPF type, so it runs where WPF does not.
	/// </summary>
	public class Bootstrapper
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("Bootstrapper");

		public IContainer Container { get; private set; }

		public bool Run(string[] args)
		{
			logger.Info("Starting; settings in " + Globals.SettingsFilePath);
			StartContainer();
			InstallProviders();
			return true;
		}

		public void Shutdown()
		{
			logger.Info("Shut down");
		}

		private void StartContainer()
		{
			DryCannoli.Start();
			Container = DryCannoli.DryContainer;
			Container.RegisterInstance<IEventAggregator>(new EventAggregator());
			Container.RegisterInstance<IDispatcher>(new ContextDispatcher());
			foreach (var assembly in LoadProgramAssemblies())
				RegisterExports(assembly);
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
			var folder = AppDomain.CurrentDomain.BaseDirectory;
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
				}
				catch (Exception)
				{
					continue;
				}
				bool shared = exports.Length > 0 && type.IsDefined(typeof(System.Composition.SharedAttribute), false);
				foreach (System.Composition.ExportAttribute export in exports)
				{
					var contract = export.ContractType ?? type;
					Container.Register(contract, type, shared ? Reuse.Singleton : Reuse.Transient);
					logger.Debug($"Export {type.FullName} as {contract.FullName}");
				}
			}
		}
	}
}
