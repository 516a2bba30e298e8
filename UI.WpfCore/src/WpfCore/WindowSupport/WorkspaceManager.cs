using System;
using System.Collections.ObjectModel;
using System.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using GARSALIA.Core;
using Prism.Events;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using UI.BusinessLogic;
using UI.BusinessLogic.Bindables.Instruments;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Criteria;
using UI.Data.Data;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Interfaces.Settings;
using UI.Interfaces.UI;
using UI.Graphics3D.ViewModels;
using UI.Injection;
using UI.Localization;
using UI.Navigation.ViewModels;
using UI.Navigation.ViewModels.Tree;
using UI.Scripting.ViewModels;
using UI.WpfCore.Services;

namespace UI.WpfCore.WindowSupport
{
	/*
		Manages workspace state individually for each open facade, and also manages
		windows that are shared between facades, such as Script Editor, and Layout
		Settings. General rule: windows that will briefly steal focus from the
		inspection window should be managed, outside any facade. Windows that 
		manipulate the inspection window should be managed within a facade, and hence
		separately for each inspection window.
	*/
	[Export(typeof(IWorkspaceManager))]
	[Shared]
	public class WorkspaceManager : GarsaliaLightVmBase, IWorkspaceManager
	{
		#region Local Types
		private class WinDragCursorConverter : IValueConverter
		{
			/// <summary>
			/// Resolved once, on first use of the converter type, so the container must be ready
			/// before any tool window is dragged.
			/// </summary>
			private static readonly Cursor _winDragCursor = (Cursor)IoC.Current.Container.GetInstance<ICursorManager>().GetCursor(SaCursors.DragWorkstation);

			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				// A boolean true sets the drag cursor while a tool window is being dragged, and
				// any other value clears the override. Assigning again only on change avoids
				// repeated cursor updates.
				if (value is bool && (bool)value)
				{
					if (Mouse.OverrideCursor != _winDragCursor)
						Mouse.OverrideCursor = _winDragCursor;
				}
				else
					Mouse.OverrideCursor = null;
				return Mouse.OverrideCursor;
			}

			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				throw new NotImplementedException();
			}
		}
		#endregion

		private RadDocking _dockingControl;
		private readonly IDisposable _facadeWillDieToken;
		private IFacade _facade;
		private byte[] _defaultLayoutAsBytes;
		private IScriptRunner _scriptEditor;

		public ObservableCollection<PaneInfo> Panes { get; } = new ObservableCollection<PaneInfo>();

		public string WorkspacesDirectory => Path.Combine(Globals.SettingsFilePath, "Workspaces");
		private string CurrentLayoutFileName
		{
			get { return Path.Combine(WorkspacesDirectory, "Current.inwc"); }
		}

		public WorkspaceManager()
		{
			_facadeWillDieToken = Notifier.RegisterAppEvent(AppProjectEvent.FacadeWillDie, OnFacadeWillDie);

			// Panes must match types used in OnPanesShown. List shows them in the order they appear in the default layout.
			Panes.Add(new PaneInfo(PaneType.Toolbox, null, null, false));
			Panes.Add(new PaneInfo(PaneType.InstrumentTray, null, null, false));
			Panes.Add(new PaneInfo(PaneType.InspectPlan, null, null, false));
			Panes.Add(new PaneInfo(PaneType.PlayList, null, null, false));
			Panes.Add(new PaneInfo(PaneType.Graphics, null, null, false));
			Panes.Add(new PaneInfo(PaneType.CriteriaPanel, null, null, false));
			Panes.Add(new PaneInfo(PaneType.PropertyMap, null, null, false));

			ScriptRunningViewModel viewModel = new ScriptRunningViewModel(null);
			Panes.Add(new PaneInfo(PaneType.ScriptRunning, null, viewModel, true));
		}

		public IViewWithGraphics GetActiveViewWithGraphics()
		{
			IViewWithGraphics result = null;
			Dispatcher.Invoke(() =>
			{
				// The active graphics window is preferred. Otherwise the active docked pane is
				// used if it has graphics.
				result = Application.Current.Windows.OfType<IViewWithGraphics>().FirstOrDefault(w => ((Window)w).IsActive);
				if (result == null)
					result = Injector.GetInstance<IWorkspaceManager>().ActivePaneView as IViewWithGraphics;
			});
			return result;
		}

		public void SetFacade(IFacade facade)
		{
			_facade = facade;
			// A facade may be set before docking has loaded. In that case the content is created
			// later, by OnDockingLoaded and the Show and ElementLoaded events.
			if (_dockingControl is not null)
			{
				// Changes to _dockingControl.Panes need to be on UI thread
				Dispatcher.Invoke(() =>
				{
					// Only panes that held content are rebuilt, so the new view models get the new
					// facade. Hidden panes with no content stay empty until they are shown.
					foreach (RadPane paneControl in _dockingControl.Panes)
						if (KillPaneContentIfPossible(paneControl))
							InitializePaneContent(paneControl);
				});
			}
		}

		protected override void OnDispose()
		{
			_facadeWillDieToken.Dispose();
			base.OnDispose();
		}

		private async Task OnFacadeWillDie(object arg)
		{
			// If the facade being killed is the one we're holding on to, close any panes that are
			// showing a transient window, since the window is about to die.
			if (arg != _facade)
				return;

			Dispatcher.Invoke(() =>
			{
				// ToList() so it doesn't fail as we're removing panes.
				foreach (PaneInfo paneInfo in Panes.ToList())
					if (PaneInfo.IsTransient(paneInfo.PaneType))
						Panes.Remove(paneInfo);
			});
		}

		public void OnDockingLoaded(object dockingControl, bool primaryDockingControl = true)
		{
			RadDocking convertedDockingControl = (RadDocking)dockingControl;
			convertedDockingControl.ToolWindowCreated += DockingControlOnToolWindowCreated;

			// Secondary docking controls only get the tool-window hooks. Layout, docking rules and
			// pane content belong to the primary control alone.
			if (!primaryDockingControl)
				return;
			_dockingControl = convertedDockingControl;

			// This logic forces the application to disallow certain drags. Specifically it prevents anything except tools and instrument tray from being docked separately
			_dockingControl.ElementLayoutCleaning += DockingControlOnElementLayoutCleaning;
			_dockingControl.Close += OnPanesClosed;
			_dockingControl.ElementLoaded += DockingControlOnElementLoaded;
			_dockingControl.Show += OnPanesShown;

			_dockingControl.PreviewShowCompass += DockingControlOnPreviewShowCompass;

			InitializeLayout();
		}

		private void DockingControlOnPreviewShowCompass(object sender, PreviewShowCompassEventArgs e)
		{
			ISplitItem draggedElement = (ISplitItem)e.DraggedElement;
			// With no target group the compass leaves the center indicator untouched, because
			// there is no group to tab into.
			if (e.TargetGroup == null)
			{
				// If no tgt group then can't be dropped on center
				e.Compass.IsLeftIndicatorVisible = draggedElement.EnumeratePanes().Any(draggedPane => CanDockIn(draggedPane, null, DockPosition.Left));
				e.Compass.IsTopIndicatorVisible = draggedElement.EnumeratePanes().Any(draggedPane => CanDockIn(draggedPane, null, DockPosition.Top));
				e.Compass.IsRightIndicatorVisible = draggedElement.EnumeratePanes().Any(draggedPane => CanDockIn(draggedPane, null, DockPosition.Right));
				e.Compass.IsBottomIndicatorVisible = draggedElement.EnumeratePanes().Any(draggedPane => CanDockIn(draggedPane, null, DockPosition.Bottom));
			}
			else
			{
				RadPaneGroup tgtGroup = e.TargetGroup;
				// A compass arrow is shown if any pane being dragged may dock against any pane
				// already in the target group at that position.
				e.Compass.IsCenterIndicatorVisible = tgtGroup.EnumeratePanes().Any(tgtPane => draggedElement.EnumeratePanes().Any(draggedPane => CanDockIn(draggedPane, tgtPane, DockPosition.Center)));
				e.Compass.IsLeftIndicatorVisible = tgtGroup.EnumeratePanes().Any(tgtPane => draggedElement.EnumeratePanes().Any(draggedPane => CanDockIn(draggedPane, tgtPane, DockPosition.Left)));
				e.Compass.IsRightIndicatorVisible = tgtGroup.EnumeratePanes().Any(tgtPane => draggedElement.EnumeratePanes().Any(draggedPane => CanDockIn(draggedPane, tgtPane, DockPosition.Right)));
				e.Compass.IsTopIndicatorVisible = tgtGroup.EnumeratePanes().Any(tgtPane => draggedElement.EnumeratePanes().Any(draggedPane => CanDockIn(draggedPane, tgtPane, DockPosition.Top)));
				e.Compass.IsBottomIndicatorVisible = tgtGroup.EnumeratePanes().Any(tgtPane => draggedElement.EnumeratePanes().Any(draggedPane => CanDockIn(draggedPane, tgtPane, DockPosition.Bottom)));
			}
		}

		private bool CanDockIn(RadPane draggedPane, RadPane targetPane, DockPosition position)
		{
			PaneType draggedPaneType = ((PaneInfo)draggedPane.Tag).PaneType;
			if (targetPane == null)
				return draggedPaneType > PaneType.InstrumentTray || position == DockPosition.Left || position == DockPosition.Right; // No constraints except not next to instrument tray
			PaneType targetPaneType = ((PaneInfo)targetPane.Tag).PaneType;
			// Toolbox and InstrumentTray form a column, so only each other may be stacked above or
			// below them, and nothing may be tabbed into them.
			if (targetPaneType == PaneType.Toolbox || targetPaneType == PaneType.InstrumentTray)
				return (draggedPaneType == PaneType.Toolbox || draggedPaneType == PaneType.InstrumentTray) && (position == DockPosition.Top || position == DockPosition.Bottom);
			if (targetPaneType == PaneType.Graphics && position == DockPosition.Center)
				return false;
			// Outside their own column, Toolbox and InstrumentTray may only sit beside another
			// pane, never tabbed into it or stacked above or below it.
			if (draggedPaneType == PaneType.Toolbox || draggedPaneType == PaneType.InstrumentTray)
				return position != DockPosition.Center && position != DockPosition.Top && position != DockPosition.Bottom;
			return true;
		}

		// Called when tool windows are created for floating panes. Attaches to events so that floating window representing tray
		// can have the appropriate drag cursor.
		private void DockingControlOnToolWindowCreated(object sender, ElementCreatedEventArgs e)
		{
			ToolWindow toolWindow = (ToolWindow)e.CreatedElement;
			toolWindow.KeyDown += ToolWindowKeyEvent;
			toolWindow.KeyUp += ToolWindowKeyEvent;
			toolWindow.PreviewKeyDown += ToolWindowPreviewKeyDownEvent;
			toolWindow.PreviewKeyUp += ToolWindowPreviewKeyUpEvent;
			// The binding target is Tag only to keep the converter running when IsDragging
			// changes. The converter sets the cursor as a side effect.
			toolWindow.SetBinding(FrameworkElement.TagProperty, new Binding { Mode = BindingMode.OneWay, Source = toolWindow, Path = new PropertyPath("IsDragging"), Converter = new WinDragCursorConverter() });
		}

		private void ToolWindowPreviewKeyUpEvent(object sender, KeyEventArgs e)
		{
			IoC.Current.Container.GetInstance<IEventAggregator>().GetEvent<PreviewKeyUp>().Publish(KeyboardService.ConvertToKey(e.Key));
		}

		private void ToolWindowPreviewKeyDownEvent(object sender, KeyEventArgs e)
		{
			// Marking Alt handled stops the floating window from entering menu mode. It is still
			// published below.
			if (e.SystemKey == System.Windows.Input.Key.LeftAlt || e.SystemKey == System.Windows.Input.Key.RightAlt)
				e.Handled = true;
			IoC.Current.Container.GetInstance<IEventAggregator>().GetEvent<PreviewKeyDown>().Publish(KeyboardService.ConvertToKey(e.Key));
		}

		private void ToolWindowKeyEvent(object sender, KeyEventArgs e)
		{
			// Key events are forwarded to the owner of the window hosting the floating pane, so
			// its keyboard handling also works there.
			Window main = (Window)((ToolWindow)sender).Parent;
			main.Owner.RaiseEvent(e);
		}

		/// <summary>
		/// Floating panes restored from a layout raise no Show, so their content is created here. A
		/// non-null DataContext means the content already exists.
		/// </summary>
		private void DockingControlOnElementLoaded(object sender, LayoutSerializationEventArgs e)
		{
			// We only have serialization tags on our named panes for floating panes, which should be instantiated on load
			if (e.AffectedElementSerializationTag != null &&
				e.AffectedElement is RadPane pane && !pane.IsHidden &&
				pane.DataContext == null) // e.AffectedElement can be a pane header
			{
				InitializePaneContent(pane);
			}
		}

		private void OnPanesShown(object sender, StateChangeEventArgs e)
		{
			foreach (RadPane paneControl in e.Panes)
			{
				InitializePaneContent(paneControl);
				PaneInfo paneInfo = (PaneInfo)paneControl.Tag;
				if (paneInfo.ViewModelNeverDies)
					Aggregator.GetEvent<PaneVisibilityChangedEvent>().Publish(paneInfo);
			}
		}

		private void OnPanesClosed(object sender, StateChangeEventArgs e)
		{
			foreach (RadPane paneControl in e.Panes)
			{
				KillPaneContentIfPossible(paneControl);
				PaneInfo paneInfo = (PaneInfo)paneControl.Tag;
				if (paneInfo.ViewModelNeverDies)
					Aggregator.GetEvent<PaneVisibilityChangedEvent>().Publish(paneInfo);
			}
		}

		// Force all panes to instantiate at startup, since otherwise everything except center content
		// is unusable until user does it manually, and observable content like playlist wouldn't observe
		private void InitializePaneContent(RadPane paneControl)
		{
			PaneInfo pane = (PaneInfo)paneControl.Tag;

			// Transient tool windows might have view models passed in
			if (pane.ViewModelNeverDies)
				return;

			// Any PaneType not listed here throws, so every type added to Panes without its own
			// view model needs an entry.
			Type viewModelType = pane.PaneType switch
			{
				PaneType.Toolbox => typeof(ToolsViewModel),
				PaneType.InstrumentTray => typeof(InstrumentTrayViewModel),
				PaneType.InspectPlan => typeof(TreeViewModel),
				PaneType.PlayList => typeof(PlayListViewModel),
				PaneType.Graphics => typeof(MainGraphicsViewModel),
				PaneType.CriteriaPanel => typeof(CriteriaPanelViewModel),
				PaneType.PropertyMap => typeof(PropertyMapViewModel),
				PaneType.CrossSection => typeof(CrossSectionViewModel),
				PaneType.WatchWindow => typeof(WatchWindowViewModel),
				_ => throw new NotImplementedException()
			};
			// Each pane view model needs a public constructor taking the facade, because it is
			// built by reflection with _facade as the only argument.
			PaneViewModelBase viewModel = (PaneViewModelBase)Activator.CreateInstance(viewModelType, _facade);
			paneControl.DataContext = viewModel;
			paneControl.Content = viewModel.View;
			SetFacadePaneAccess(pane.PaneType, viewModel);
		}

		/// <summary>
		/// Kills the pane content if possible, and returns whether there was content that was killed.
		/// Transient panes are removed rather than emptied.
		/// </summary>
		private bool KillPaneContentIfPossible(RadPane paneControl)
		{
			PaneInfo paneInfo = (PaneInfo)paneControl.Tag;
			if (paneInfo.ViewModelNeverDies)
				return false;
			PaneViewModelBase viewModel = (PaneViewModelBase)paneControl.DataContext;
			if (viewModel == null)
				return false;

			// The facade's reference is cleared before disposal so it never points to a disposed
			// view model.
			SetFacadePaneAccess(paneInfo.PaneType, null);
			if (PaneInfo.IsTransient(paneInfo.PaneType))
				Dispatcher.Invoke(() => Panes.Remove(paneInfo)); // Transient windows get closed
			else
			{
				(viewModel.View as IDisposable)?.Dispose();
				viewModel.Dispose();
				paneControl.DataContext = null;
				paneControl.Content = null;
			}
			return true;
		}

		// This is called for panes with an unregistered serialization tag. This can occur the 
		// first time a user opens the app after a new feature has been added (the default workspace
		// in the workspaces folder needs to be updated), or if the user has a custom workspace loaded
		// (also, this may be happening if their saved default workspace is corrupt, which is a worse problem).
		private void DockingControlOnElementLayoutCleaning(object sender, LayoutSerializationCleaningEventArgs e)
		{
			// Panes the layout file does not know about are kept as floating-dockable instead of
			// being removed.
			if (e.AffectedElement is RadPane pane && e.AffectedElementSerializationTag == null)
			{
				pane.MakeFloatingDockable();
				e.Cancel = true;
			}
		}

		private void InitializeLayout()
		{
			// Snapshot the layout declared in XAML before any saved layout replaces it.
			// LoadDefaultLayout and the load fallback both depend on this snapshot, so it must be
			// taken first.
			using (MemoryStream str = new MemoryStream())
			{
				_dockingControl.SaveLayout(str);
				str.Flush();

				_defaultLayoutAsBytes = str.ToArray();
			}
			// The last layout in use is restored from Current.inwc if that file exists, otherwise
			// the XAML default is used.
			LoadLayout(File.Exists(CurrentLayoutFileName) ? CurrentLayoutFileName : null, true);

			// Note: check any panes that are off by default here:
			SetPaneIsHidden(PaneType.PropertyMap, true);
			SetPaneIsHidden(PaneType.CriteriaPanel, true);
		}

		public void LoadDefaultLayout()
		{
			LoadLayout(null, false);
		}

		public void LoadLayout(string fileName, bool firstTimeStartup)
		{
			Dispatcher.Invoke(() =>
			{
				try
				{
					// A null fileName loads the layout captured from the XAML at startup rather
					// than reading a file.
					using (Stream str = fileName is null ? new MemoryStream(_defaultLayoutAsBytes) : new FileStream(fileName, FileMode.Open, FileAccess.Read))
						_dockingControl.LoadLayout(str, true);
					foreach (PaneInfo paneInfo in Panes)
						if (paneInfo.ViewModelNeverDies)
							Aggregator.GetEvent<PaneVisibilityChangedEvent>().Publish(paneInfo);
					SaveCurrentLayout();
				}
				catch
				{
					// The first time the app is ever opened, we shouldn't show an error.
					if (firstTimeStartup)
						LoadLayout(null, true);
					else
						Injector.GetInstance<IGarsaliaMessageBoxService>().ShowError(Strings.ProblemLoadingWorkspaceTitle, Strings.WorkspaceFileCouldntBeLoadedHeader, string.Format(Strings.WorkspaceFileCouldntBeLoadedMessage, fileName ?? Strings.Default));
				}
				// In case new panes were added since the layout was saved, that might show as visible, let them be docked normally, and set them to where they belong.
				bool reset = false;
				// Removing a pane and adding it again makes the docking control create a fresh
				// pane for any PaneInfo the loaded layout lacked. The copy from ToList() keeps
				// this loop valid while Panes changes.
				foreach (PaneInfo paneInfo in Panes.ToList())
					if (TelerikDockingPaneFactory.PaneForItem(_dockingControl, paneInfo) == null)
					{
						Panes.Remove(paneInfo);
						Panes.Add(paneInfo);
						reset = true;
					}
				// Only a named file is rewritten with the repaired layout. The default and Current
				// cases are already saved by SaveCurrentLayout.
				if (reset && fileName is not null)
					SaveLayout(fileName);
			});
		}

		public void SaveCurrentLayout()
		{
			SaveLayout(null);
		}

		public void SaveLayout(string path)
		{
			if (_dockingControl is null)
				return;
			string pathToSave = path ?? CurrentLayoutFileName;

			Dispatcher.Invoke(() =>
			{
				try
				{
					if (!Directory.Exists(WorkspacesDirectory))
						Directory.CreateDirectory(WorkspacesDirectory);
					using (FileStream str = new FileStream(pathToSave, FileMode.Create, FileAccess.Write))
						_dockingControl.SaveLayout(str);
				}
				catch
				{
					Injector.GetInstance<IGarsaliaMessageBoxService>().ShowError(Strings.WorkspaceFileCouldntBeSavedTitle, Strings.WorkspaceFileCouldntBeSavedHeader, string.Format(Strings.WorkspaceFileCouldntBeSavedMessage, pathToSave));
				}
			});
		}

		public bool AddPane(PaneType paneType, IGarsaliaViewModel vm, object uniqueIdentifier)
		{
			// A transient pane is added only once per unique identifier. A null identifier or a
			// non-transient type always adds.
			if (uniqueIdentifier is not null && PaneInfo.IsTransient(paneType) && Panes.Any(p => p.UniqueIdentifier == uniqueIdentifier))
				return false;
			PaneInfo paneInfo = new PaneInfo(paneType, uniqueIdentifier, vm, false);
			Dispatcher.Invoke(() => Panes.Add(paneInfo));
			return true;
		}

		public void CloseTransientPane(IGarsaliaViewModel vm)
		{
			PaneInfo pane = Panes.FirstOrDefault(pi => pi.ViewModel == vm);
			if (pane is not null)
				Dispatcher.Invoke(() => Panes.Remove(pane)); // Transient windows get closed
		}

		public IView ActivePaneView => (IView)_dockingControl.ActivePane?.Content;

		private void SetFacadePaneAccess(PaneType paneType, PaneViewModelBase vm)
		{
			switch (paneType)
			{
			case PaneType.Toolbox: _facade.ToolsViewModel = (IToolsViewModel)vm; break;
			case PaneType.InspectPlan: _facade.TreeViewModel = (ITreeViewModel)vm; break;
			case PaneType.CriteriaPanel: _facade.CriteriaPanelViewModel = (ICriteriaPanelViewModel)vm; break;
			case PaneType.PropertyMap: _facade.PropertyPanelViewModel = (IPropertyMap)vm; break;
			case PaneType.PlayList: _facade.PlayListViewModel = (IPlayListViewModel)vm; break;
			case PaneType.Graphics: _facade.MainGraphicsViewModel = (IMainGraphicsViewModel)vm; break;
			}
		}

		public void OpenPanel(PaneType paneType)
		{
			SetPaneIsHidden(paneType, false);
		}

		public void ClosePanel(PaneType paneType)
		{
			SetPaneIsHidden(paneType, true);
		}

		private void SetPaneIsHidden(PaneType paneType, bool isHidden)
		{
			PaneInfo paneInfo = Panes.FirstOrDefault(pi => pi.PaneType == paneType);
			if (paneInfo is null)
				throw new Exception("Attempted to show/hide a panel whose type was not found in the panes collection!");
			// PaneForItem may return null if the docking control has not built the pane yet.
			// Callers should call this only after layout load.
			Dispatcher.Invoke(() => TelerikDockingPaneFactory.PaneForItem(_dockingControl, paneInfo).IsHidden = isHidden);
		}

		public bool IsPaneVisible(PaneType paneType)
		{
			if (_dockingControl is null)
				return false;
			PaneInfo pane = Panes.FirstOrDefault(pi => pi.PaneType == paneType);
			if (pane is null)
				throw new Exception("Tried to ask whether a pane was visible that was not in the Panes collection!");
			// False while docking is not loaded or the pane control does not exist.
			return TelerikDockingPaneFactory.PaneForItem(_dockingControl, pane)?.IsHidden == false;
		}

		public bool ScriptEditorShowing
		{
			// Showing means only that a reference is held. HideScriptEditor must be called when
			// the editor closes, or it can never be shown again.
			get { return _scriptEditor is not null; }
		}

		public void ShowScriptEditor()
		{
			if (ScriptEditorShowing)
				return;
			_scriptEditor = Injector.GetInstance<IScriptRunner>();
			_scriptEditor.ShowAndForget();
			Aggregator.GetEvent<WindowStateChangedEvent>().Publish(WindowStateChanged.WindowOpened);
		}

		public void HideScriptEditor()
		{
			_scriptEditor = null;
		}

		public IGarsaliaViewModel GetScriptRunningViewModel()
		{
			// Throws if the ScriptRunning entry has been removed. The constructor always adds it.
			PaneInfo paneInfo = Panes.First(p => p.PaneType == PaneType.ScriptRunning);
			return paneInfo.ViewModel;
		}
	}
}
