using System.Collections.Generic;
using System.Threading.Tasks;
using DryIoc;
using GARSALIA.Audio;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Optimization;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Interfaces.Managers;
using UI.Interfaces.UI;
using UI.Licensing;
using UI.Reporting.Wpf.ViewModels;
using UI.Settings;
using UI.Settings.Base;
using UI.Shell;
using Xunit;

namespace UI.Shell.Tests
{
	// One class: the container behind IoC and the provider slots are process-wide.
	public class BootstrapperTests
	{
		[Fact]
		public async Task StartInstallsTheProvidersAndEndsWhenTheLicenceIsRefused()
		{
			var bootstrapper = new Bootstrapper();
			var closeAsked = false;
			bootstrapper.Container.Resolve<IAppProjectNotify>().RegisterAppEvent(AppProjectEvent.RequestApplicationClose, _ => { closeAsked = true; return Task.CompletedTask; });

			Assert.False(await bootstrapper.Run(new string[0]));

			// the licence check ran, refused (no licence library here) and asked the window to close
			Assert.True(closeAsked);
			Assert.False(bootstrapper.Container.Resolve<LicenseDataService>().IsLicenseActivated);
			Assert.Null(IoC.GetInstance<IFacade>());

			// every [Export] of the program's assemblies is in the container behind IoC
			Assert.Equal("GARSALIA.Audio.WASAPI.ToneGeneratorWASAPI", IoC.Current.Container.GetInstance<IToneGenerator>("WASAPI").GetType().FullName);
			Assert.Same(ProviderStubHub.CADImporter, IoC.GetInstance<ICADImporter>());
			Assert.Equal("GARSALIA.CAD.HOOPSExchange", ProviderStubHub.CADAnalysis.GetType().Assembly.GetName().Name);
			Assert.Equal("GARSALIA.GDT.PrizMetrik", ProviderStubHub.GDTAnalysis.GetType().Assembly.GetName().Name);
			Assert.Equal("GARSALIA.Meshing.Reshaper", ProviderStubHub.MeshingOperations.GetType().Assembly.GetName().Name);
			Assert.Equal("GARSALIA.CADAlignment.Reshaper", ProviderStubHub.CADAlignment.GetType().Assembly.GetName().Name);
			Assert.NotNull(GarsaliaOptimizationMathProviderFactoryInstance.Instance);
			Assert.Equal("WorkSpace.FennoVan", IoC.GetInstance<GARSALIA.WorkSpace.IWorkSpaceConnect>().GetType().Assembly.GetName().Name);
			Assert.Equal("GARSALIA.Fitting.Geometry.PrizMetrik", GeomFitProviderInstance.geomFitProvider.GetType().Assembly.GetName().Name);
		}

		[Fact]
		public async Task BehindTheLicenceTheProgramStarts()
		{
			var bootstrapper = new Bootstrapper();
			// The window's docking workspace (WPF) is not here.
			var workspace = new Workspace();
			bootstrapper.Container.RegisterInstance<IWorkspaceManager>(workspace);
			var raised = new List<AppProjectEvent>();
			var notifier = bootstrapper.Container.Resolve<IAppProjectNotify>();
			foreach (var evt in new[] { AppProjectEvent.ApplicationReady, AppProjectEvent.PostApplicationReady, AppProjectEvent.StartupHasCompleted })
				notifier.RegisterAppEvent(evt, _ => { raised.Add(evt); return Task.CompletedTask; });
			OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.DefaultInstrumentKey = "Fake_Tracker";

			await bootstrapper.StartProgram();

			var facade = IoC.GetInstance<IFacade>();
			Assert.NotNull(facade);
			Assert.Same(facade, workspace.Facade);
			Assert.NotNull(facade.CommandLogger);
			Assert.Equal(new[] { AppProjectEvent.ApplicationReady, AppProjectEvent.PostApplicationReady, AppProjectEvent.StartupHasCompleted }, raised.ToArray());
			// the title bar is made: the application shortcuts are registered
			Assert.NotNull(UI.BusinessLogic.KeyboardShortcuts.ApplicationShortcuts.GetShortcut(Key.N, ModifierKeys.Control, Key.None));
			// the default instrument is in the new project
			Assert.Equal("Fake_Tracker", Assert.Single(((MetrologyBuilding)facade.Building).Root.GetSpecificDescendentToys<Instrument>()).InterfacePlugInID);
		}

		[Fact]
		public async Task AddDrawingShowsTheDocumentSettingsDialogTheContainerMakes()
		{
			var bootstrapper = new Bootstrapper();
			var dialogs = new Dialogs();
			bootstrapper.Container.RegisterInstance<IGarsaliaDialogService>(dialogs, IfAlreadyRegistered.Replace);
			bootstrapper.Container.RegisterInstance<IWorkspaceManager>(new Workspace());
			await bootstrapper.StartProgram();

			// Outside unit-test mode the action opens its dialog.
			Globals.InUnitTest = false;
			try { await IoC.GetInstance<IFacade>().UserActions.AddDrawingUserAction.ExecuteAsync(); }
			finally { Globals.InUnitTest = true; }

			// the exported view-model, set up for a new drawing (its template choice shows)
			Assert.True(Assert.IsType<DocumentSettingsViewModel>(dialogs.Shown).ShowTemplateSelection);
		}

		private class Dialogs : IGarsaliaDialogService
		{
			public IDriveDialog Shown;
			public Task ShowDialog(IDriveDialog viewModel, IGarsaliaWindow owner = null, bool useDefaultOwner = true) { Shown = viewModel; return Task.CompletedTask; }
			public Task ShowDialog<TViewType>(IGarsaliaWindow owner = null, bool useDefaultOwner = true) where TViewType : class, IDriveDialog => Task.CompletedTask;
			public void Show(IDriveDialog viewModel, System.Action onClose = null, IGarsaliaWindow owner = null, bool useDefaultOwner = true) { Shown = viewModel; onClose?.Invoke(); }
			public void Show<TViewType>(System.Action onClose = null, IGarsaliaWindow owner = null, bool useDefaultOwner = true) where TViewType : class, IDriveDialog => onClose?.Invoke();
		}

		internal class Workspace : IWorkspaceManager
		{
			public IFacade Facade;
			public void SetFacade(IFacade facade) => Facade = facade;
			public string WorkspacesDirectory => null;
			public IViewWithGraphics GetActiveViewWithGraphics() => null;
			public void OnDockingLoaded(object dockingControl, bool primaryDockingControl = true) { }
			public void LoadDefaultLayout() { }
			public void LoadLayout(string fileName, bool firstTimeStartup = false) { }
			public void SaveCurrentLayout() { }
			public void SaveLayout(string path) { }
			public bool AddPane(PaneType paneType, IGarsaliaViewModel vm, object uniqueIdentifier = null) => false;
			public void CloseTransientPane(IGarsaliaViewModel vm) { }
			public IView ActivePaneView => null;
			public void OpenPanel(PaneType paneType) { }
			public void ClosePanel(PaneType paneType) { }
			public bool IsPaneVisible(PaneType paneType) => false;
			public bool ScriptEditorShowing => false;
			public void ShowScriptEditor() { }
			public void HideScriptEditor() { }
			public IGarsaliaViewModel GetScriptRunningViewModel() => null;
		}
	}
}
