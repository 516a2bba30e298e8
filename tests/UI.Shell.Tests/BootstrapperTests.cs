/*
 * Drives the shell's Bootstrapper. Run, with no licence library present, refuses the licence and
 * asks the window to close. Even so, IoC's container and the provider slots hold the exports of
 * the program's assemblies. StartProgram, given test doubles for the workspace, dialog service,
 * drawing editor and resources, makes the facade, raises the startup events in order, and lets
 * drawing actions and ribbon commands run. StartWithDialogsAndEditor registers those doubles on a
 * fresh bootstrapper's container before StartProgram. The drawing tests then set
 * Globals.InUnitTest false around an action and restore it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Threading.Tasks;
using DryIoc;
using GARSALIA.Audio;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Optimization;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Interfaces.Managers;
using UI.Interfaces.Reports;
using UI.Interfaces.UI;
using UI.Licensing;
using UI.Navigation.ViewModels.Ribbon;
using UI.Reporting.Wpf.ViewModels;
using UI.Settings;
using UI.Settings.Base;
using UI.Shell;
using Xunit;
using Strings = UI.Localization.Strings;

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
			// Registered before Run, so the close request raised by the refused licence check sets
			// the flag.
			bootstrapper.Container.Resolve<IAppProjectNotify>().RegisterAppEvent(AppProjectEvent.RequestApplicationClose, _ => { closeAsked = true; return Task.CompletedTask; });

			// Run returns false when the licence is refused.
			Assert.False(await bootstrapper.Run(new string[0]));

			// the licence check ran, refused (no licence library here) and asked the window to close
			Assert.True(closeAsked);
			Assert.False(bootstrapper.Container.Resolve<LicenseDataService>().IsLicenseActivated);
			// No facade exists, since the refused start never reaches StartProgram.
			Assert.Null(IoC.GetInstance<IFacade>());

			// every [Export] of the program's assemblies is in the container behind IoC
			Assert.Equal("GARSALIA.Audio.WASAPI.ToneGeneratorWASAPI", IoC.Current.Container.GetInstance<IToneGenerator>("WASAPI").GetType().FullName);
			// Same reference: the stub hub and IoC hand out one CAD importer object.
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
			// The double is registered before StartProgram so that SetFacade stores the facade on
			// it, which the assert on workspace.Facade relies on.
			bootstrapper.Container.RegisterInstance<IWorkspaceManager>(workspace);
			var raised = new List<AppProjectEvent>();
			var notifier = bootstrapper.Container.Resolve<IAppProjectNotify>();
			// Each handler appends its own evt. The list therefore records both which events fire
			// and in what order.
			foreach (var evt in new[] { AppProjectEvent.ApplicationReady, AppProjectEvent.PostApplicationReady, AppProjectEvent.StartupHasCompleted })
				notifier.RegisterAppEvent(evt, _ => { raised.Add(evt); return Task.CompletedTask; });
			// Written to the settings profile singleton before the start so the new project gets
			// that instrument. The value stays set for later tests in the process.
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
			Assert.Equal("Fake_Tracker", Assert.Single(facade.Building.Root.GetSpecificDescendentToys<Instrument>()).InterfacePlugInID);
		}

		[Fact]
		public async Task AddDrawingShowsTheDocumentSettingsDialogTheContainerMakes()
		{
			var (dialogs, _) = await StartWithDialogsAndEditor();

			// Outside unit-test mode the action opens its dialog.
			Globals.InUnitTest = false;
			// With the flag false the action opens its dialog. The finally block restores the
			// global flag even if the action throws.
			try { await IoC.GetInstance<IFacade>().UserActions.AddDrawingUserAction.ExecuteAsync(); }
			finally { Globals.InUnitTest = true; }

			// the exported view-model, set up for a new drawing (its template choice shows)
			Assert.True(Assert.IsType<DocumentSettingsViewModel>(dialogs.Shown).ShowTemplateSelection);
		}

		[Fact]
		public async Task FacadeDrawingEntriesMakeDrawingsWithTheirOwnIconAndLabel()
		{
			var (dialogs, editor) = await StartWithDialogsAndEditor();
			var entries = IoC.GetInstance<IFacade>().UserActions;

			// Each tuple holds a facade action, the icon resource its drawing should carry, and
			// the Strings entry for its type.
			foreach (var (entry, icon, label) in new[]
			{
				(entries.AddQuickDrawingUserAction, "DrawingIcon", Strings.Drawing),
				(entries.AddDrawingUserAction, "DrawingIcon", Strings.Drawing),
				(entries.AddTitlePageUserAction, "TitlePageTreeIcon", Strings.Title_Page),
				(entries.AddPageLayoutUserAction, "PageLayoutTreeIcon", Strings.Page_Template),
			})
			{
				Globals.InUnitTest = false;
				try { await entry.ExecuteAsync(); }
				finally { Globals.InUnitTest = true; }
				// the dialog's Save makes the drawing and opens the editor on it
				await ((AsyncDelegateCommand)Assert.IsType<DocumentSettingsViewModel>(dialogs.Shown).SaveChanges).ExecuteAsync();
				// Opened waits on a background task for the drawing passed to ShowEditor.
				// WaitForToyToBeWrapped then returns its view-model.
				var drawing = (DrawingToyViewModel)IoC.GetInstance<IFacade>().WaitForToyToBeWrapped(await editor.Opened());

				Assert.Equal(icon, drawing.IconResource);
				// The drawing type's localization key must equal the expected Strings entry.
				Assert.Equal(label, drawing.DrawingType.GetLocalizationKey());
			}
		}

		[Fact]
		public async Task ReportingRibbonOpensTheDefaultPageTemplateAndTitlePage()
		{
			var (_, editor) = await StartWithDialogsAndEditor();
			var ribbon = IoC.Current.Container.GetInstance<ReportingRibbonViewModel>();

			// The command is started without awaiting it. Opened blocks until the editor is shown
			// the drawing, for up to 20 seconds.
			ribbon.AddDefaultPageTemplateCommand.Execute(null);
			var pageTemplate = await editor.Opened();
			ribbon.AddDefaultTitlePageCommand.Execute(null);
			var titlePage = await editor.Opened();

			// the factory files: the page template has a content region, the title page none
			var template = (DrawingToyViewModel)IoC.GetInstance<IFacade>().WaitForToyToBeWrapped(pageTemplate);
			Assert.Equal(DrawingType.PageTemplate, template.DrawingType);
			Assert.NotNull(template.ContentRegion);
			var title = (DrawingToyViewModel)IoC.GetInstance<IFacade>().WaitForToyToBeWrapped(titlePage);
			Assert.Equal(DrawingType.TitlePage, title.DrawingType);
			Assert.Null(title.ContentRegion);
			// pressed again, it finds the default page template and adds none
			ribbon.AddDefaultPageTemplateCommand.Execute(null);
			// The second press shows the editor the very same drawing object.
			Assert.Same(pageTemplate, await editor.Opened());
		}

		/// <summary>
		/// The started program with what its window gives the drawing jobs: the dialog service, the drawing editor and
		/// the program's own resources (WPF's Application.GetResourceStream reads them from UI.Shell's g.resources).
		/// </summary>
		private static async Task<(Dialogs, Editor)> StartWithDialogsAndEditor()
		{
			var bootstrapper = new Bootstrapper();
			var dialogs = new Dialogs();
			var editor = new Editor();
			// IfAlreadyRegistered.Replace lets each double override a registration the
			// bootstrapper already made.
			bootstrapper.Container.RegisterInstance<IGarsaliaDialogService>(dialogs, IfAlreadyRegistered.Replace);
			bootstrapper.Container.RegisterInstance<IDrawingManager>(editor, IfAlreadyRegistered.Replace);
			bootstrapper.Container.RegisterInstance<IResourceFinder>(new ShellResources(), IfAlreadyRegistered.Replace);
			bootstrapper.Container.RegisterInstance<IWorkspaceManager>(new Workspace());
			await bootstrapper.StartProgram();
			return (dialogs, editor);
		}

		/// <summary>
		/// Gives WPF-free access to UI.Shell's g.resources. The two lookups by key return null.
		/// </summary>
		private class ShellResources : IResourceFinder
		{
			public object TryFindResource(string key) => null;
			public T TryFindResource<T>(string key) where T : class => null;
			/// <summary>
			/// The URI text is lowercased before GetStream, to match the key form used in the
			/// resource.
			/// </summary>
			public Stream GetResourceStream(Uri uri) => new ResourceManager("UI.Shell.g", typeof(Bootstrapper).Assembly).GetStream(uri.OriginalString.ToLowerInvariant());
		}

		/// <summary>The drawing editor window: gives each drawing it is opened on, in turn.</summary>
		private class Editor : IDrawingManager
		{
			/// <summary>
			/// Hands each drawing from the thread that calls ShowEditor to the test that awaits
			/// Opened, one at a time and in order.
			/// </summary>
			private readonly System.Collections.Concurrent.BlockingCollection<DrawingToy> opened = new System.Collections.Concurrent.BlockingCollection<DrawingToy>();
			/// <summary>
			/// TryTake waits up to 20000 ms. On a timeout the throw expression fails the task with
			/// a TimeoutException.
			/// </summary>
			public Task<DrawingToy> Opened() => Task.Run(() => opened.TryTake(out var d, 20000) ? d : throw new TimeoutException("the editor was not opened"));
			/// <summary>
			/// Opening with no drawing adds null, and a pending Opened then yields null.
			/// </summary>
			public void ShowEditor() => ShowEditor(null);
			public void ShowEditor(DrawingToy drawing) => opened.Add(drawing);
			public void CloseEditor() { }
			public bool IsDrawingEditorOpen() => false;
			public void CubbiesWillBeDeleted(List<GARSALIA.Data.Framework.Cubby> cubbies) { }
		}

		/// <summary>
		/// Records the last view-model passed to a non-generic show call, so a test can run its
		/// commands.
		/// </summary>
		private class Dialogs : IGarsaliaDialogService
		{
			public IDriveDialog Shown;
			/// <summary>
			/// Records the view-model and completes at once, without waiting for a user.
			/// </summary>
			public Task ShowDialog(IDriveDialog viewModel, IGarsaliaWindow owner = null, bool useDefaultOwner = true) { Shown = viewModel; return Task.CompletedTask; }
			public Task ShowDialog<TViewType>(IGarsaliaWindow owner = null, bool useDefaultOwner = true) where TViewType : class, IDriveDialog => Task.CompletedTask;
			/// <summary>
			/// Calls onClose at once, as if the dialog had closed straight away.
			/// </summary>
			public void Show(IDriveDialog viewModel, System.Action onClose = null, IGarsaliaWindow owner = null, bool useDefaultOwner = true) { Shown = viewModel; onClose?.Invoke(); }
			/// <summary>
			/// The generic overloads record nothing.
			/// </summary>
			public void Show<TViewType>(System.Action onClose = null, IGarsaliaWindow owner = null, bool useDefaultOwner = true) where TViewType : class, IDriveDialog => onClose?.Invoke();
		}

		/// <summary>
		/// Internal rather than private, so the Main in FirstStartTests can register it too. Every
		/// member except SetFacade returns null or false, or does nothing.
		/// </summary>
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
