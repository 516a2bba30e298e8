using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Managers;
using UI.Navigation.ViewModels;
using UI.WpfCore.WindowSupport;
using Telerik.Windows.Controls;

namespace UI.Shell
{
	/// <summary>
	/// The main window, a GarsaliaWindow like the program's others (it publishes the keys and runs
	/// the shortcuts); the body the views are placed in is "MainShellBody": the title bar, ribbon and
	/// status bar regions around the docking. It tells the parts of its activation, is the message
	/// boxes' default owner, and closes through the program's own close.
	/// </summary>
	public class MainWindow : GarsaliaWindow
	{
		private bool _closeAsked;

		public MainWindow()
		{
			Title = "Metrology";
			Width = 1280;
			Height = 800;
			ShowInTaskbar = true;
			var body = new DockPanel { Name = "MainShellBody" };
			body.Children.Add(RegionHost("Title", Dock.Top));
			body.Children.Add(RegionHost("RibbonBar", Dock.Top));
			body.Children.Add(RegionHost("RibbonButtons", Dock.Top));
			body.Children.Add(RegionHost("StatusBar", Dock.Bottom));
			Content = body;
			Loaded += (s, e) => OnLoaded();
		}

		/// <summary>
		/// Hosts the named region, as Prism's content control region adapter does: the host shows
		/// the region's active view (a view-model's Show puts its view there).
		/// </summary>
		private static ContentControl RegionHost(string regionName, Dock dock)
		{
			var regions = GarsaliaLightVmBase.Injector.GetInstance<Prism.Regions.IRegionManager>().Regions;
			if (!regions.ContainsRegionWithName(regionName))
				regions.Add(new Prism.Regions.Region { Name = regionName });
			var region = regions[regionName];
			var host = new ContentControl { Content = region.ActiveViews.FirstOrDefault() };
			region.ActiveViews.CollectionChanged += (s, e) => host.Content = region.ActiveViews.FirstOrDefault();
			DockPanel.SetDock(host, dock);
			return host;
		}

		/// <summary>
		/// The body: the docking the workspace manager fills with its panes, one pane group per
		/// split item the pane factory docks into.
		/// </summary>
		private void OnLoaded()
		{
			var workspace = GarsaliaLightVmBase.Injector.GetInstance<IWorkspaceManager>();
			var split = new RadSplitContainer();
			foreach (var group in new[] { "ToolsPane", "InstrumentsPane", "TreePane", "ActionsPane", "PropertiesPane", "GraphicsPane", "CriteriaPane", "ScriptRunningPane" })
				split.Items.Add(new RadPaneGroup { Name = group });
			var docking = new RadDocking { DockingPanesFactory = new TelerikDockingPaneFactory() };
			docking.Items.Add(split);
			docking.PanesSource = ((WorkspaceManager)workspace).Panes;
			((DockPanel)Content).Children.Add(docking);
			workspace.OnDockingLoaded(docking, true);
			UI.WpfCore.Services.GarsaliaMessageBoxService.DefaultWindow = this;
			// The title bar (made at the start, shared), ribbon and status bar show their views in their regions.
			GarsaliaLightVmBase.Injector.GetInstance<TitleBarViewModel>().ShowAndForget();
			new RibbonBarViewModel().ShowAndForget();
			new RibbonBarButtonsViewModel().ShowAndForget();
			new StatusBarViewModel().ShowAndForget();
		}

		protected override void OnActivated(EventArgs e)
		{
			GarsaliaLightVmBase.Aggregator.GetEvent<MainWindowActivatedEvent>().Publish(true);
			base.OnActivated(e);
		}

		protected override void OnDeactivated(EventArgs e)
		{
			GarsaliaLightVmBase.Aggregator.GetEvent<MainWindowActivatedEvent>().Publish(false);
			base.OnDeactivated(e);
		}

		/// <summary>
		/// The first close is handed to the program's close (IFacadeManager.Shutdown and the rest),
		/// which ends the application; the window goes with it.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			if (!_closeAsked)
			{
				_closeAsked = true;
				e.Cancel = true;
				_ = GarsaliaLightVmBase.Notifier.FireAppEvent(AppProjectEvent.RequestApplicationClose, null);
			}
		}
	}
}
