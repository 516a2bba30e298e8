/*
 * Turns each PaneInfo item into a RadPane for RadDocking and places it in the layout.
 * CreatePaneForItem builds a GarsaliaPane, gives it a layout serialization tag, stores the
 * PaneInfo in Tag, and for some pane types attaches the view model and view. AddPane then reads
 * that Tag to float the pane or dock it into a split group named after a tag. GetPaneFromItem
 * finds the existing pane for an item, and RemovePane disposes the pane's view and view model
 * before the base removal. Every pane must come from CreatePaneForItem, because the later steps
 * cast Tag back to PaneInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using UI.BusinessLogic.Bindables.Instruments;
using UI.Graphics3D.ViewModels;
using UI.Interfaces.Managers;
using UI.Scripting.ViewModels;
using UI.WpfCore.Base;


namespace UI.WpfCore.WindowSupport
{
	/// <summary>
	/// Builds one GarsaliaPane per PaneInfo, docks or floats it by pane type, and disposes its view
	/// and view model on removal.
	/// </summary>
	public class TelerikDockingPaneFactory : DockingPanesFactory
	{
		/// <summary>
		/// These tags serve two purposes: they identify panes in a saved layout, and AddPane looks
		/// up split groups whose Name equals a tag. The default branch of AddPane indexes this
		/// table directly, so any pane type that reaches it must have an entry here.
		/// </summary>
		private static readonly Dictionary<PaneType, string> SerializationTagLookup = new Dictionary<PaneType, string>
		                                                                              {
			                                                                              {PaneType.Toolbox, "ToolsPane"},
			                                                                              {PaneType.InstrumentTray, "InstrumentsPane"},
			                                                                              {PaneType.InspectPlan, "TreePane"},
			                                                                              {PaneType.PlayList, "ActionsPane"},
			                                                                              {PaneType.PropertyMap, "PropertiesPane"},
			                                                                              {PaneType.Graphics, "GraphicsPane"},
			                                                                              {PaneType.CriteriaPanel, "CriteriaPane"},
			                                                                              {PaneType.ScriptRunning, "ScriptRunningPane"}
		                                                                              };

		protected override RadPane CreatePaneForItem(RadDocking radDocking, object item)
		{
			var             pane      = (PaneInfo)item;
			var             paneType  = pane.PaneType;
			var             container = new GarsaliaPane();
			// Types with no tag, such as CrossSection, CloudToCloud, CloudToCAD and WatchWindow,
			// are left out of layout saving.
			if (SerializationTagLookup.TryGetValue(paneType, out var tag)) RadDocking.SetSerializationTag(container, tag);
			else RadDocking.SetExcludedFromLayoutSave(container, true);

			container.ContextMenuTemplate = null;

			container.Tag = pane;

			// Only these types get a DataContext and Content here. ScriptRunning starts hidden.
			// Graphics gets no content here but becomes the active pane.
			switch (paneType)
			{
				case PaneType.CrossSection:
					var crossSectionVm = (CrossSectionViewModel)pane.ViewModel;
					container.DataContext = crossSectionVm;
					container.Content     = crossSectionVm.View;
					break;

				case PaneType.CloudToCloud:
					var cloudToCloudVm = (CloudToCloudViewModel)pane.ViewModel;
					container.DataContext = cloudToCloudVm;
					container.Content     = cloudToCloudVm.View;
					break;

				case PaneType.CloudToCAD:
					var guidepointVm = (CloudToCADGuidepointViewModel)pane.ViewModel;
					container.DataContext = guidepointVm;
					container.Content     = guidepointVm.View;
					break;

				case PaneType.WatchWindow:
					var watchVm = (WatchWindowViewModel)pane.ViewModel;
					container.DataContext = watchVm;
					container.Content     = watchVm.View;
					break;

				case PaneType.ScriptRunning:
					var scriptEditor = (ScriptRunningViewModel)pane.ViewModel;
					container.DataContext = scriptEditor;
					container.Content     = scriptEditor.View;
					container.IsHidden    = true;
					break;

				case PaneType.Graphics:
					radDocking.ActivePane = container;
					break;
			}

			container.CanUserPin = false;
			return container;
		}

		protected override void AddPane(RadDocking radDocking, RadPane pane)
		{
			// The PaneInfo was stored in Tag by CreatePaneForItem.
			var pi       = (PaneInfo)pane.Tag;
			var paneType = pi.PaneType;

			switch (paneType)
			{
				case PaneType.CrossSection:
					// Cross sections and watch windows always open as 700 x 500 floating windows.
					AddFloatingPane(radDocking, pane, 700, 500);
					return;

				case PaneType.WatchWindow:
					AddFloatingPane(radDocking, pane, 700, 500);
					return;

				case PaneType.CloudToCloud:
					// specific internal document docking, above the MainControlsDocument
					var mainDockingGroup = radDocking.SplitItems.First(i => i.Control.Name == SerializationTagLookup[PaneType.Graphics]) as RadPaneGroup;
					mainDockingGroup.Items.Add(pane);
					return;

				case PaneType.CloudToCAD:
					// specific internal document docking, above the MainControlsDocument
					var mainDockingGroupG = radDocking.SplitItems.First(i => i.Control.Name == SerializationTagLookup[PaneType.Graphics]) as RadPaneGroup;
					mainDockingGroupG.Items.Add(pane);
					return;

				default:
					// generic docking by serialization tag
					var targetSplitItem = radDocking.SplitItems.ToList()
					                                .FirstOrDefault(i => i.Control.Name == SerializationTagLookup[paneType]) as RadPaneGroup;
					targetSplitItem.Items.Add(pane);
					return;
			}
		}

		/// <summary>
		/// Centers a floating window of the given size on the main window, or on the primary screen
		/// when there is no main window or it isn't in the Normal state. Example: on a 1920 x 1080
		/// screen a 700 x 500 pane lands at (610, 290).
		/// </summary>
		private static void AddFloatingPane(RadDocking radDocking, RadPane pane, double desiredWidth, double desiredHeight)
		{
			double floatingWindowTop;
			double floatingWindowLeft;

			var mainWindow = Application.Current.MainWindow;
			if (mainWindow == null || mainWindow.WindowState != WindowState.Normal)
			{
				floatingWindowLeft = (SystemParameters.PrimaryScreenWidth - desiredWidth) / 2;
				floatingWindowTop  = (SystemParameters.PrimaryScreenHeight - desiredHeight) / 2;
			}
			else
			{
				// Example: a main window at Left 100 with ActualWidth 1300 gives 100 + (1300 -
				// 700) / 2 = 400.
				floatingWindowLeft = mainWindow.Left + (mainWindow.ActualWidth - desiredWidth) / 2;
				floatingWindowTop  = mainWindow.Top + (mainWindow.ActualHeight - desiredHeight) / 2;
			}

			// Keeps the top-left corner on screen when the pane is larger than its host. Example:
			// Left 0 and width 600 give (600 - 700) / 2 = -50, which becomes 0. Right and bottom
			// are not clamped.
			if (floatingWindowLeft < 0) floatingWindowLeft = 0;
			if (floatingWindowTop < 0) floatingWindowTop = 0;

			// The nesting is split container, then pane group, then pane. Location and size are
			// attached to the container before it is added to the docking.
			var floatingPane = new RadSplitContainer {InitialPosition = DockState.FloatingDockable};
			RadDocking.SetFloatingLocation(floatingPane, new Point(floatingWindowLeft, floatingWindowTop));
			RadDocking.SetFloatingSize(floatingPane, new Size(desiredWidth, desiredHeight));
			var newItemsContainer = new RadPaneGroup();
			pane.MakeFloatingDockable();
			newItemsContainer.Items.Add(pane);
			floatingPane.Items.Add(newItemsContainer);
			radDocking.Items.Add(floatingPane);
		}

		/// <summary>
		/// Tries the PaneInfo-based match first and falls back to the base lookup when it finds
		/// nothing.
		/// </summary>
		protected override RadPane GetPaneFromItem(RadDocking docking, object item) { return PaneForItem(docking, item) ?? base.GetPaneFromItem(docking, item); }

		public static RadPane PaneForItem(RadDocking docking, object item)
		{
			var pi = (PaneInfo)item;
			// Transient types are matched by view model reference, so several panes of one type
			// stay distinct. Other types match the first pane with the same PaneType, which
			// assumes every pane's Tag is a PaneInfo.
			return PaneInfo.IsTransient(pi.PaneType) ? docking.Panes.FirstOrDefault(p => p.DataContext == pi.ViewModel)
				       : docking.Panes.FirstOrDefault(p => ((PaneInfo)p.Tag).PaneType == pi.PaneType);
		}

		protected override void RemovePane(RadPane pane)
		{
			if (pane == null) return;
			// The view is disposed first, then the view model. Either step is skipped when the
			// object isn't IDisposable.
			if (pane.Content as IDisposable is { } disposable) disposable.Dispose();
			if (pane.DataContext as IDisposable is { } viewModel) viewModel.Dispose();
			base.RemovePane(pane);
		}
	}
}
