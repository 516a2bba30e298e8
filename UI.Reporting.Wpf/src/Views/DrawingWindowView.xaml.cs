/*
 * Hosts the drawing editor window. Once loaded, it binds the drawing canvas, property panel, text
 * toolbar and layers panel to parts of the window's view model and registers keyboard shortcuts.
 * It turns mouse input on the canvas into panning, selection, rubber-band box selection and
 * creation of new drawing items. A left press records originalPoint and sets
 * _newDrawingItemInProgress; a move past the drag threshold creates a temporary ContentControl
 * (tempContent) and further moves stretch it; the release either box-selects under a selection
 * rectangle or returns to the selection tool after a drawn item. The view model can swap the
 * temporary control for a real item through SubstituteTemporaryItem, and drops of image files or
 * non-drawing toys are checked before being handed to the view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.GraphicsPanes;
using Prism.Events;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Graphics;
using UI.Interfaces.Managers;
using UI.Interfaces.Reports;
using UI.Interfaces.UI;
using UI.Navigation.Wpf.Views.Tree;
using UI.Reporting.Wpf.Adorners;
using UI.Reporting.Wpf.Helpers;
using UI.Reporting.Wpf.ViewModels;
using UI.WpfCore.Behaviors;
using UI.WpfCore.Controls;
using UI.WpfCore.WindowSupport;
using DrawingToy = GARSALIA.Data.Metrology.DrawingToy;
using IView = UI.Interfaces.UI.IView;
using Key = UI.Interfaces.UI.Key;
using ModifierKeys = UI.Interfaces.UI.ModifierKeys;
using Point = System.Windows.Point;

namespace UI.Reporting.Wpf.Views
{
    /// <summary>
    /// A view for drawings within each Job
    /// </summary>
    [Export]
    public partial class DrawingWindowView : GarsaliaWindow, IView, IViewWithGraphics, IDrawingWindow
    {

        #region Fields

        /// <summary>
        /// The control being created or stretched on the canvas during a press-drag, or null when
        /// nothing is in progress; it holds a rubber-band DrawingSelectionView in selection mode,
        /// otherwise a placeholder that SubstituteTemporaryItem can replace.
        /// </summary>
        private ContentControl tempContent;
        /// <summary>
        /// Press position in RawArea coordinates; it is the anchor for the drag threshold, the
        /// fixed corner of a stretched rectangle and the first end of a line.
        /// </summary>
        private Point originalPoint;
        /// <summary>
        /// True from a left press until the left release (except a selection-mode press on empty
        /// canvas, which returns before setting it); SubstituteTemporaryItem reads it to decide
        /// whether the substituted item keeps being stretched.
        /// </summary>
        private bool _dragInProgress;
        /// <summary>
        /// Pending-creation flag: set on a press that may start a new item or rubber band, and
        /// cleared once the pointer passes the threshold or the button is released, so the item is
        /// created at most once per press.
        /// </summary>
        private bool _newDrawingItemInProgress;
        /// <summary>
        /// Distance in device-independent units that the pointer must move along either axis before
        /// a press counts as a drag rather than a click.
        /// </summary>
        private const int _dragThreshold = 10;
        /// <summary>
        /// Size adorner shown over a drawing item while it is being stretched;
        /// FinishNewDrawingItemFromTool removes it on release.
        /// </summary>
        private Adorner initialSizeAdorner;
        /// <summary>
        /// Last pointer position in ContentGrid coordinates during a pan; each move scrolls by the
        /// difference from it and then overwrites it.
        /// </summary>
        private Point _mousePositionForPanning;

        #endregion

        #region Properties

        /// <summary>
        /// Resolved from the container on every access rather than cached; used to announce that
        /// the window opened and closed.
        /// </summary>
        private IEventAggregator Aggregator { get => IoC.Current.Container.GetInstance<IEventAggregator>(); }
        public new DrawingWindowViewModel ViewModel
        {
            // A plain cast of DataContext, so it is null before a DataContext is set and throws
            // InvalidCastException if the DataContext is some other type.
            get { return (DrawingWindowViewModel)DataContext; }
        }

        // property for base
        object IView.DataContext
        {
            // The IView members forward to the framework DataContext, so whoever sets the view
            // through IView sets the same object that ViewModel casts.
            get => base.DataContext;
            set => base.DataContext = value;
        }

        /// <summary>
        /// Reaches through DrawingViewModel on each call, so it needs the DataContext to be set
        /// already.
        /// </summary>
        public DrawingToy DrawingToy { get { return ViewModel.DrawingViewModel.Toy; } }

        /// <summary>
        /// all the visual drawing items
        /// </summary>
        private List<DrawingItemWrapper> AllDrawingItems => DrawingView.RawArea.Children.OfType<DrawingItemWrapper>().ToList();
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public DrawingWindowView() : base("LayoutEditorView")
        {
            InitializeComponent();
            // Child DataContexts are assigned on Loaded, and every lambda below relies on
            // DataContext already holding a DrawingWindowViewModel.
            Loaded += (s, e) =>
            {
                DrawingView.DataContext = ViewModel.DrawingViewModel;

                // The property panel both receives its DataContext and is handed its view through
                // SetView.
                LayoutProps.DataContext = ViewModel.PropertyPanel;
                ((PaneViewModelBase)ViewModel.PropertyPanel).SetView(LayoutProps);

                // The toolbar's view model shares the window's SelectionManager so it acts on the
                // same selection, and the toolbar keeps a back reference to this window.
                TextBoxToolbar.DataContext = new DrawingTextBoxToolbarViewModel
                {
                    SelectionManager = ViewModel.SelectionManager
                };
                TextBoxToolbar.DrawingWindowView = this;

                // The layers view gets the whole window view model plus the same SelectionManager
                // the canvas uses.
                LayersView.DataContext = new DrawingLayersViewModel()
                {
                    DrawingWindowViewModel = ViewModel,
                    SelectionManager = ViewModel.SelectionManager
                };

                this.SetupHotkeys();
                // Tells subscribers through the event aggregator that this window opened; Unloaded
                // publishes the matching close.
                this.Aggregator?.GetEvent<WindowStateChangedEvent>().Publish(WindowStateChanged.WindowOpened);

                //supporting zoom with mouse events
                this.ScrollViewer.ScrollChanged += ScrollViewerOnScrollChanged;
                // The canvas context menu is filled in just before it opens, from whatever item is
                // under the pointer.
                DrawingView.RawArea.ContextMenuOpening += RawAreaOnContextMenuOpening;
            };

            Unloaded += (s, e) => this.Aggregator?.GetEvent<WindowStateChangedEvent>().Publish(WindowStateChanged.WindowClosed);

        }

        #region Event handlers for size changing and finilazing it on init
        /// <summary>
        /// One-shot centering: the first scroll change after the content becomes vertically
        /// scrollable centres both scrollbars, unsubscribes itself and only then starts
        /// pointer-anchored zoom handling, so size changes before centering are not compensated.
        /// While ScrollableHeight is still 0 it stays subscribed.
        /// </summary>
        private void ScrollViewerOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (ScrollViewer.ScrollableHeight != 0)
            {
                // Half of each scrollable range is the middle; for example a ScrollableWidth of
                // 800 gives a horizontal offset of 400.
                ScrollViewer.ScrollToHorizontalOffset(ScrollViewer.ScrollableWidth / 2.0);
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.ScrollableHeight / 2.0);
                ScrollViewer.ScrollChanged -= ScrollViewerOnScrollChanged;
                DrawingView.SizeChanged += DrawingViewOnSizeChanged;
            }
        }

        /// <summary>
        /// Keeps the canvas point under the mouse in place when the drawing view resizes: each
        /// pointer coordinate is scaled by the size ratio and the scroll offset is shifted by how
        /// far that point moved. Example: pointer at X=200 and width going from 1000 to 1500 gives
        /// scale 1.5 and offset 300-200=100, so the view scrolls 100 to the right.
        /// </summary>
        private void DrawingViewOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Point pos = Mouse.GetPosition(DrawingView);
            double scaleX = e.NewSize.Width / e.PreviousSize.Width;
            double scaleY = e.NewSize.Height / e.PreviousSize.Height;

            double offsetX = (pos.X * scaleX) - pos.X;
            double offsetY = (pos.Y * scaleY) - pos.Y;
            ScrollViewer.ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset + offsetX);
            ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset + offsetY);
        }
        #endregion

        #region Misc - Hotkeys, Docking, Property Grid toggling

        /// <summary>
        /// Sets the shortcuts for the window
        /// </summary>
        private void SetupHotkeys()
        {
            // Delete wraps the first holder of each selected item's toy in a single DeleteCommand
            // and runs it through the facade's CommandRunner, the same runner whose Undoer and
            // Redoer drive the next two shortcuts.
            this.WindowShortcuts.Push(new KeyboardShortcut(() =>
            {
                DeleteCommand deleteCommand = new DeleteCommand(this.ViewModel.Facade, this.ViewModel.SelectionManager.SelectedItems.Select(s => s.GetToy().GetFirstHolderOfMe()), DeletionMode.DeleteAll);
                this.ViewModel.Facade.CommandRunner.Run(deleteCommand);
            }, Key.Delete));
            this.WindowShortcuts.Push(new KeyboardShortcut(() =>
            {
                // Undo and redo check CanExecute first and then start ExecuteAsync without
                // awaiting it, so the key handler returns at once.
                if (this.ViewModel.Facade.CommandRunner.Undoer.UndoLast.CanExecute(null))
                {
                    this.ViewModel.Facade.CommandRunner.Undoer.UndoLast.ExecuteAsync(null);
                }
            }, Key.Z, ModifierKeys.Control));
            this.WindowShortcuts.Push(new KeyboardShortcut(() =>
            {
                if (this.ViewModel.Facade.CommandRunner.Redoer.RedoLast.CanExecute(null))
                {
                    this.ViewModel.Facade.CommandRunner.Redoer.RedoLast.ExecuteAsync(null);
                }
            }, Key.Y, ModifierKeys.Control));

            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.NewDrawing.Execute(null), Key.N, ModifierKeys.Control));
            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.LoadTemplate.Execute(null), Key.O, ModifierKeys.Control));
            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.Cut.Execute(null), Key.X, ModifierKeys.Control));
            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.Copy.Execute(null), Key.C, ModifierKeys.Control));
            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.Paste.Execute(null), Key.V, ModifierKeys.Control));

            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.SelectAll.Execute(null), Key.A, ModifierKeys.Control));
            // Select all and deselect all share Key.A and differ only in the modifier mask,
            // Control versus Shift plus Control.
            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.DeselectAll.Execute(null), Key.A, ModifierKeys.Shift | ModifierKeys.Control));

            // Nudge arrow shortcuts
            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.Nudge(DrawingWindowViewModel.NudgeDirection.Left, false), Key.Left));
            // Each arrow key has a plain and a Shift variant; the Shift one passes true as Nudge's
            // second argument.
            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.Nudge(DrawingWindowViewModel.NudgeDirection.Left, true), Key.Left, ModifierKeys.Shift));
            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.Nudge(DrawingWindowViewModel.NudgeDirection.Right, false), Key.Right));
            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.Nudge(DrawingWindowViewModel.NudgeDirection.Right, true), Key.Right, ModifierKeys.Shift));
            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.Nudge(DrawingWindowViewModel.NudgeDirection.Up, false), Key.Up));
            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.Nudge(DrawingWindowViewModel.NudgeDirection.Up, true), Key.Up, ModifierKeys.Shift));
            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.Nudge(DrawingWindowViewModel.NudgeDirection.Down, false), Key.Down));
            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.Nudge(DrawingWindowViewModel.NudgeDirection.Down, true), Key.Down, ModifierKeys.Shift));

            // Zoom control
            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.DrawingViewModel.ViewModel.StepZoom(true), Key.Add, ModifierKeys.Control));
            // The numeric-keypad and main-keyboard plus and minus keys both zoom by one step.
            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.DrawingViewModel.ViewModel.StepZoom(true), Key.OemPlus, ModifierKeys.Control));
            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.DrawingViewModel.ViewModel.StepZoom(false), Key.Subtract, ModifierKeys.Control));
            this.WindowShortcuts.Push(new KeyboardShortcut(() => this.ViewModel.DrawingViewModel.ViewModel.StepZoom(false), Key.OemMinus, ModifierKeys.Control));
            // F refits through Task.Run, the same path as the Fit button; RefitAndCenterView
            // marshals its UI work back through the dispatcher.
            this.WindowShortcuts.Push(new KeyboardShortcut(() => Task.Run(this.RefitAndCenterView), Key.F));
        }

        /// <summary>
        /// When a pane state changes, hand the active pane's data context to its split container
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadDocking_OnPaneStateChange(object sender, RadRoutedEventArgs e)
        {
            // Only the pane that raised the event counts, and only while it is active. Its split
            // container then takes the pane's DataContext, so anything bound at container level
            // follows the active pane.
            RadPane pane = e.OriginalSource as RadPane;
            if (pane == null || !pane.IsActive) return;

            // The container is looked up through the pane's parent RadPaneGroup first; if that
            // yields null, it falls back to the parent of PaneGroup cast to RadSplitContainer.
            RadSplitContainer splitContainer = (pane.Parent as RadPaneGroup)?.ParentContainer
                ?? pane.PaneGroup?.Parent as RadSplitContainer;

            if (splitContainer != null) splitContainer.DataContext = pane.DataContext;
        }

        private void RadDocking_OnActivePaneChanged(object sender, ActivePangeChangedEventArgs e)
        {
            // Same container update as on a pane state change, driven by the newly active pane; a
            // null new pane leaves the container untouched.
            RadPane pane = e.NewPane;
            if (pane == null) return;

            RadSplitContainer splitContainer = (pane.Parent as RadPaneGroup)?.ParentContainer
                ?? pane.PaneGroup?.Parent as RadSplitContainer;
            if (splitContainer != null) splitContainer.DataContext = pane.DataContext;
        }

        /// <summary>
        /// On Close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadDocking_OnClose(object sender, StateChangeEventArgs e)
        {
            // Closing panes only clears the matching visibility flags, so a later toggle flips
            // them back to true and unhides the pane.
            var panes = e.Panes.ToList();
            foreach (var pane1 in panes)
            {
                // Each closed pane is treated as a ContentControl; its content type decides which
                // flag is cleared, and panes holding other content change nothing.
                var pane = (ContentControl)pane1;
                if (pane.Content is PropertyMapView)
                {
                    ViewModel.PropPaneShowing = false;
                }
                if (pane.Content is DrawingLayersView)
                {
                    ViewModel.LayerPaneShowing = false;
                }
            }
        }

        /// <summary>
        /// Toggles the visibility of the property panel docking manager
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TogglePropPanelVisibility(object sender, RoutedEventArgs e)
        {
            // The flag is flipped first and IsHidden is set to its inverse, so a flag of true
            // always means the pane is shown.
            this.ViewModel.PropPaneShowing = !this.ViewModel.PropPaneShowing;
            this.PropertiesPane.IsHidden = !this.ViewModel.PropPaneShowing;
        }

        /// <summary>
        /// Toggles the visibility of the layer panel docking manager
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToggleLayerPanelVisibility(object sender, RoutedEventArgs e)
        {
            // Same flip-then-hide order as the property pane, applied to the layers pane.
            this.ViewModel.LayerPaneShowing = !this.ViewModel.LayerPaneShowing;
            this.LayersPane.IsHidden = !this.ViewModel.LayerPaneShowing;
        }
        #endregion

        /// <summary>
        /// Get the grhaphics pane of the item that is selected
        /// </summary>
        public IGraphicsPane GetGraphicsPane => ViewModel.DrawingViewModel.DrawingItems.OfType<DrawingGraphicalBaseToyViewModel>().FirstOrDefault(g => g.InEditMode)?.GraphicsPaneViewModel?.GraphicsPane;

        /// <summary>
        /// Get the graphics settings of the item that is selected
        /// </summary>
        public IGraphicSettings GetGraphicsSettings => ViewModel.DrawingViewModel.DrawingItems.OfType<DrawingGraphicalBaseToyViewModel>().FirstOrDefault(g => g.InEditMode)?.GraphicSettings;

        /// <summary>
        /// Get the color bar overlay of the graphics pane of the item that is selected
        /// </summary>
        public global::UI.Data.Data.IColorBarOverlay GetColorBarOverlay => (ViewModel.DrawingViewModel.DrawingItems.OfType<DrawingGraphicalBaseToyViewModel>().FirstOrDefault(g => g.InEditMode)?.GraphicsPaneViewModel as global::UI.Graphics3D.ViewModels.GraphicsPaneViewModel)?.ColorBarOverlay;

        #region Mouse Events

        #region Canvas

        /// <summary>
        /// On Mouse Move called when the mouse is moved, used to draw lines to show what is about to be drawn on mouse down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentGrid_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Middle button, or left button with Space held, pans. By operator precedence this
            // reads Middle || (Left && Space). The pointer's movement is subtracted from the
            // scroll offsets, so dragging 15 to the right lowers the offset by 15 and the content
            // follows the pointer.
            if (e.MiddleButton == MouseButtonState.Pressed || e.LeftButton == MouseButtonState.Pressed && Keyboard.IsKeyDown(System.Windows.Input.Key.Space))
            {
                Point curMousePos = Mouse.GetPosition(ContentGrid);
                Point dragVect = new Point(curMousePos.X - this._mousePositionForPanning.X, curMousePos.Y - this._mousePositionForPanning.Y);
                // The reference point moves on every event, so each event scrolls only by its own
                // movement.
                this._mousePositionForPanning = curMousePos;
                ScrollViewer.ScrollToHorizontalOffset(ScrollViewer.ContentHorizontalOffset - dragVect.X);
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.ContentVerticalOffset - dragVect.Y);
                // Returning here means a pan never creates or stretches an item.
                return;
            }
            // Once the pointer leaves the threshold square around the press point, the pending
            // press becomes a real temporary item or rubber band; the flag is cleared so this
            // happens once per press.
            if (this._newDrawingItemInProgress && this.PointPastThreshold(Mouse.GetPosition(DrawingView.RawArea)))
            {
                NewDrawingItemFromTool();
                this._newDrawingItemInProgress = false;
            }
            // The temporary item is stretched only while the left button is still down.
            if (e.LeftButton == MouseButtonState.Pressed && this.tempContent != null)
                NewDrawingItemMouseMove();
        }

        /// <summary>
        /// On Mouse Down called when the left mouse is held, used either to start a drag or to start the formation of a shape
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentGrid_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Recording the pan origin does not return, so Space plus left also runs the
            // left-button logic below; on moves, the pan branch returns before any item is
            // created.
            if (e.MiddleButton == MouseButtonState.Pressed || e.LeftButton == MouseButtonState.Pressed && Keyboard.IsKeyDown(System.Windows.Input.Key.Space))
            {
                this._mousePositionForPanning = Mouse.GetPosition(ContentGrid);
            }
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // originalPoint uses RawArea coordinates, the space in which items are placed with
                // Canvas.Left and Canvas.Top.
                this.originalPoint = Mouse.GetPosition(DrawingView.RawArea);
                // Any left press leaves edit mode unless the view model locks the edited item.
                if (!ViewModel.LockEditItem) ViewModel.DisableEditMode();

                if (this.ViewModel.SelectionMode)
                {
                    // Hit testing uses IsMouseOver on each wrapper and takes the first match in
                    // child order.
                    var clickedItem = this.AllDrawingItems.FirstOrDefault(c => c.IsMouseOver);
                    if (clickedItem == null)
                    {
                        //not clicked on an item, start a new one
                        this._newDrawingItemInProgress = true;

                        // Capture keeps mouse input on RawArea while the rubber band is dragged,
                        // even outside its bounds.
                        DrawingView.RawArea.CaptureMouse();
                        return;
                    }

                    // A double-click enters edit mode on the item, passing false as the second
                    // argument; a single click goes through the modifier-aware ProcessSelect.
                    if (e.ClickCount == 2)
                    {
                        this.ViewModel.EnableEditMode(clickedItem.ToyViewModel, false);
                    }
                    else
                    {
                        this.ProcessSelect(clickedItem.Yield());
                    }
                    // Marking the click handled stops it from routing further. The empty-canvas
                    // path above returns before this and leaves _dragInProgress unset.
                    e.Handled = true;
                }
                else
                {
                    // With a drawing tool, any press clears the selection and starts a pending
                    // item, whether or not an item was under the pointer.
                    this.ViewModel.SelectionManager.ClearSelection();
                    DrawingView.RawArea.CaptureMouse();
                    this._newDrawingItemInProgress = true;
                }
                // Reached by a press on an item in selection mode, or by any press with a drawing
                // tool.
                this._dragInProgress = true;
            }
        }

        /// <summary>
        /// On Mouse Up see to finish the drawn shape
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentGrid_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only releasing the left button ends a press interaction.
            if (e.ChangedButton == MouseButton.Left)
            {
                // A selection-mode press on empty canvas that never passed the threshold is a
                // plain click, so it clears the selection.
                if (this._newDrawingItemInProgress && this.ViewModel.SelectionMode)
                {
                    this.ViewModel.SelectionManager.ClearSelection();
                }
                // Text mode creates its item even on a click without a drag, so a single click
                // places a text item.
                if (this._newDrawingItemInProgress && this.ViewModel.TextMode)
                {
                    NewDrawingItemFromTool();
                }

                // Runs on every left release; with no tempContent it only removes a leftover size
                // adorner.
                this.FinishNewDrawingItemFromTool();

                // Capture and both flags are reset only after the finish step, which still reads
                // SelectionMode and the temporary content.
                DrawingView.RawArea.ReleaseMouseCapture();

                this._dragInProgress = false;
                this._newDrawingItemInProgress = false;


            }
        }

        /// <summary>
        /// On Mouse Wheel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentGrid_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only the sign of Delta reaches the view model: a positive delta passes true, and
            // zero or negative passes false, whatever the wheel's step size.
            this.ViewModel.DrawingViewModel.ViewModel.MouseWheelZoom(e.Delta > 0);
        }

        /// <summary>
        /// Main Grid On Drop - for dropping toys on canvas
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void MainGrid_OnDrop(object sender, DragEventArgs e)
        {
            // ValidDrop returns a list of image file paths, a list of toys, or null; the type
            // switch routes on the runtime type, and null matches no case.
            object validDrop = this.ValidDrop(e);
            switch (validDrop)
            {
                case List<string> files:
                    //if files
                    await this.ViewModel.AddImageFilesToDrawing(files);
                    break;
                // Toys are added to this window's drawing toy.
                case List<Toy> toys:
                    //if toys
                    this.ViewModel.HandleToyDrop(this.DrawingToy, toys);
                    break;
            }

            // The drop highlight is hidden and the window activated whether or not anything was
            // accepted.
            DropBorder.Visibility = Visibility.Collapsed;
            this.Activate();
        }


        /// <summary>
        /// Main Grid On Drag Enter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainGrid_OnDragEnter(object sender, DragEventArgs e)
        {
            // Each drag enter repeats the full check, including opening every dropped file as an
            // image.
            if (this.ValidDrop(e) != null)
            {
                DropBorder.Visibility = Visibility.Visible;
            }
            else
            {
                // Refusing sets the effect to None so the cursor shows that no drop is possible.
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Main Grid On Drag Leave
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainGrid_OnDragLeave(object sender, DragEventArgs e)
        {
            // Leaving the window hides the highlight that drag enter showed.
            DropBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Check if the drop is valid (files of drawing toys)
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private object ValidDrop(DragEventArgs e)
        {

            // Only DataObject payloads are inspected; any other data object cannot be dropped.
            if (!(e.Data is DataObject dataObject))
                return null;

            // File drops take priority; the toy branch runs only when no file list is present.
            if (dataObject.GetDataPresent(DataFormats.FileDrop))
            {
                // Assign the files to an array.
                List<string> files = ((string[])dataObject.GetData(DataFormats.FileDrop))?.ToList();
                // A missing or empty file list rejects the drop.
                if (files == null || !files.Any()) return null;

                List<string> list = new List<string>();
                foreach (string file in files)
                {
                    // A file counts as an image only if System.Drawing can load it; the image is
                    // disposed at once, and any exception just skips that file. Dropping a.png and
                    // notes.txt yields [a.png], while dropping only notes.txt yields null.
                    try
                    {
                        //check if file type by trying to load it as an image
                        System.Drawing.Image.FromFile(file).Dispose();
                        list.Add(file);
                    }
                    catch
                    {
                        //if not vald image, skip
                    }
                }

                //if file is not an image (whether it is just a file or wrong format for image), return null
                return list.Any() ? list : null;
            }
            //list of cubbies dropped, return list of valid toys
            else
            {
                // Dragged tree items are checked by GetDroppedToys.
                return this.GetDroppedToys(e);
            }
        }

        /// <summary>
        /// Get toys that are valid for the drawing
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private List<Toy> GetDroppedToys(DragEventArgs e)
        {
            // Reads the "DragData" format; a missing entry or one of another type gives null.
            DropIndicationDetails ddata = ((DataObject)e.Data).GetData("DragData") as DropIndicationDetails;
            if (ddata == null)
                return null;

            // Each dragged cubby is resolved to its toy.
            var toys = ddata.CurrentDraggedCubbies.Select(d => d.GetToy()).ToList();

            //if any of them is a drawing toy they are not valid
            if (toys.Any(t => t is DrawingToy))
                return null;

            // A single drawing toy among the dragged items rejects the whole drop, so a drawing
            // cannot be dropped into a drawing. An empty drag list comes back as an empty,
            // non-null list and therefore still counts as valid.
            return toys;
        }

        #endregion

        #endregion

        #region Helper Methods

        /// <summary>
        /// Handle the key preview down event, exit edit model on escape
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Escape leaves edit mode only when an item is being edited and it is not locked; the
            // key is marked handled, and the base handler still runs in every case.
            if (e.Key == System.Windows.Input.Key.Escape && !ViewModel.LockEditItem && ViewModel.EditItem != null)
            {
                ViewModel.DisableEditMode();
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Process the item selection
        /// </summary>
        /// <param name="items"></param>
        private async void ProcessSelect(IEnumerable<DrawingItemWrapper> items)
        {
            // Modifiers are checked in the order Alt, Shift, Control, so Alt plus Shift acts as
            // Alt. SetSelection takes the items to add first and the items to remove second. With
            // no modifier, the hits replace the selection, but only if some hit is unselected or
            // there are no hits. Example: with {A,B} selected, clicking A changes nothing;
            // clicking C adds C and removes A and B; an empty box clears everything.
            var itemVms = items.Select(i => i.ToyViewModel).ToList();
            if (Keyboard.Modifiers.HasFlag(System.Windows.Input.ModifierKeys.Alt))
            {
                //remove to selection
                this.ViewModel.SelectionManager.SetSelection(null, itemVms);
            }
            else if (Keyboard.Modifiers.HasFlag(System.Windows.Input.ModifierKeys.Shift))
            {
                //add to selection
                this.ViewModel.SelectionManager.SetSelection(itemVms, null);
            }
            else if (Keyboard.Modifiers.HasFlag(System.Windows.Input.ModifierKeys.Control))
            {
                //toggle selction
                var add = new List<DrawingItemBaseToyViewModel>();
                var remove = new List<DrawingItemBaseToyViewModel>();
                foreach (var item in itemVms)
                {
                    // Control toggles each hit: selected hits go to the remove list, the rest to
                    // the add list, and both are applied in one call.
                    if (item.IsSelected) remove.Add(item);
                    else add.Add(item);
                }

                this.ViewModel.SelectionManager.SetSelection(add, remove);
            }
            else if (!itemVms.Any() || itemVms.Any(i => !i.IsSelected))
            {
                //select whats hit instead
                this.ViewModel.SelectionManager.SetSelection(itemVms.Except(this.ViewModel.SelectionManager.SelectedItems).ToList(), 
                    this.ViewModel.SelectionManager.SelectedItems.Except(itemVms).ToList());
            }
        }

        /// <summary>
        /// Selects all rendered items within the box defined
        /// </summary>
        /// <param name="miny">the top of the selection</param>
        /// <param name="minx">the left of the selection</param>
        /// <param name="maxx">the right of the selection</param>
        /// <param name="maxy">the bottom of the selection</param>
        private void DoBoxSelect(double miny, double minx, double maxx, double maxy)
        {

            // Axis-aligned overlap test: an item is selected unless it lies wholly left of, right
            // of, above or below the box, and touching edges count. With a box from x 0 to 10, an
            // item at Left 10 is still hit, and a zero-size box from a click hits items whose
            // bounds contain the point.
            List<DrawingItemWrapper> selectedItems = new List<DrawingItemWrapper>();
            foreach (var child in this.AllDrawingItems)
            {
                // Bounds come from Canvas.Left and Canvas.Top plus Width and Height, the values
                // that creation and substitution set.
                double childStartX = Canvas.GetLeft(child);
                double childStartY = Canvas.GetTop(child);
                double childEndX = childStartX + child.Width;
                double childEndY = childStartY + child.Height;

                bool overlap = !(maxx < childStartX || minx > childEndX || maxy < childStartY || miny > childEndY);
                if (overlap)
                {
                    selectedItems.Add(child);
                }
            }

            // Hits go through ProcessSelect, so modifiers held at release apply to a box selection
            // just as they do to a click.
            this.ProcessSelect(selectedItems);
        }

        /// <summary>
        /// Create an item from the tool if a drag is occuring
        /// </summary>
        private void NewDrawingItemFromTool()
        {
            // Placed at the press point with no size set; NewDrawingItemMouseMove grows it
            // afterwards.
            this.tempContent = new ContentControl();

            Canvas.SetTop(this.tempContent, originalPoint.Y);
            Canvas.SetLeft(this.tempContent, originalPoint.X);
            // In selection mode the control shows a rubber band and sits above every item through
            // the maximum Z-index; with a drawing tool the view model is asked for a new feature
            // instead, and the plain control serves as a placeholder.
            if (this.ViewModel.SelectionMode)
            {
                var selectionView = new DrawingSelectionView();
                this.tempContent.Content = selectionView;
                Panel.SetZIndex(this.tempContent, int.MaxValue);
            }
            else
            {
                this.ViewModel.NewFeature();
            }

            // The control joins RawArea's children only after the mode branch has run.
            DrawingView.RawArea.Children.Add(this.tempContent);
        }

        /// <summary>
        /// Release the item from drawing creation in progress
        /// </summary>
        private async void FinishNewDrawingItemFromTool()
        {
            // The size adorner is removed first so it never outlives the stretch it belongs to.
            if (this.initialSizeAdorner != null)
            {
                AdornerLayer.GetAdornerLayer(DrawingView.RawArea)?.Remove(this.initialSizeAdorner);
                this.initialSizeAdorner = null;
            }

            // A line recomputes its bounding box from its end points before the rest of the finish
            // step.
            if (this.tempContent is LineItemWrapper lineResult)
            {
                //adjust for point anchors
                lineResult.AdjustBoundingBoxForPoints();
            }

            if (this.tempContent != null)
            {
                // A rubber band becomes a box selection and is then removed. Width and Height are
                // NaN when the control was never stretched, and they count as 0, so a click
                // becomes a hit test at a single point.
                if (this.ViewModel.SelectionMode && this.tempContent.Content is DrawingSelectionView)
                {
                    //single click in the drawing, select the items under the temp conrol
                    double minx = Canvas.GetLeft(this.tempContent);
                    double miny = Canvas.GetTop(this.tempContent);

                    double width = this.tempContent.Width.IsNaNOrInfinity() ? 0 : this.tempContent.Width;
                    double height = this.tempContent.Height.IsNaNOrInfinity() ? 0 : this.tempContent.Height;
                    double maxx = minx + width;
                    double maxy = miny + height;
                    this.DoBoxSelect(miny, minx, maxx, maxy);

                    DrawingView.RawArea.Children.Remove(this.tempContent);
                    this.tempContent = null;
                }
                else
                {
                    // Drawn items stay on the canvas, and only a DrawingItemWrapper reference is
                    // cleared here; after any drawn item the window switches back to the selection
                    // tool.
                    if (this.tempContent is DrawingItemWrapper)
                    {
                        //no need for this wrapped item, from a click
                        this.tempContent = null;
                    }
                    //set tool to select and stop using this one
                    this.ViewModel.SelectionMode = true;
                }
            }
        }

        /// <summary>
        /// Handle the creation of a shape when the mouse is moving
        /// </summary>
        private void NewDrawingItemMouseMove()
        {
            // A line sets both end points in its own coordinates by translating the press point
            // and the current point from RawArea into the control; every other item is resized as
            // a rectangle.
            var curPt = Mouse.GetPosition(DrawingView.RawArea);
            if (this.tempContent is LineItemWrapper lineContent)
            {
                var originalPt = DrawingView.RawArea.TranslatePoint(this.originalPoint, this.tempContent);
                var newPoint = DrawingView.RawArea.TranslatePoint(curPt, this.tempContent);
                lineContent.X1 = originalPt.X;
                lineContent.Y1 = originalPt.Y;
                lineContent.X2 = newPoint.X;
                lineContent.Y2 = newPoint.Y;
            }
            else
            {
                // The size adorner is attached once, on the first stretching move, and only to
                // drawing items, never to the rubber band.
                if (this.initialSizeAdorner == null && this.tempContent is DrawingItemWrapper)
                {
                    var layer = AdornerLayer.GetAdornerLayer(DrawingView.RawArea);
                    if (layer != null)
                    {
                        this.initialSizeAdorner = new SizeAdorner(this.tempContent);
                        layer.Add(this.initialSizeAdorner);
                    }
                }
                // Dragging left or up moves the left or top edge to the pointer so the size stays
                // positive. For example, with a press at X=100, a pointer at 60 gives Left 60 and
                // Width 40, and a pointer at 130 sets Width to 30.
                if (curPt.X < this.originalPoint.X)
                {
                    Canvas.SetLeft(this.tempContent, curPt.X);
                    this.tempContent.Width = this.originalPoint.X - curPt.X;
                }
                else
                {
                    this.tempContent.Width = curPt.X - this.originalPoint.X;
                }

                if (curPt.Y < this.originalPoint.Y)
                {
                    Canvas.SetTop(this.tempContent, curPt.Y);
                    this.tempContent.Height = this.originalPoint.Y - curPt.Y;
                }
                else
                {
                    this.tempContent.Height = curPt.Y - this.originalPoint.Y;
                }
            }
        }

        /// <summary>
        /// See if the point has passes the threshold to consider a version of a drag vs a click
        /// </summary>
        /// <param name="curPt"></param>
        /// <returns></returns>
        private bool PointPastThreshold(Point curPt)
        {
            // Reaching the threshold on either axis alone is enough: with a press at (50,50), the
            // point (60,52) passes and (59,59) does not.
            return Math.Abs(curPt.X - this.originalPoint.X) >= _dragThreshold ||
                   Math.Abs(curPt.Y - this.originalPoint.Y) >= _dragThreshold;
        }

        #endregion

        #region Module members

        /// <summary>
        /// Switch out the whole temporary item in the canvas
        /// </summary>
        /// <param name="newItem">the new item</param>
        /// <returns>True if it swapped</returns>
        public bool SubstituteTemporaryItem(ContentControl newItem)
        {
            // Copies the temporary control's size and position to the new item and swaps it into
            // RawArea. If there is no temporary control or newItem is null, it returns false and
            // changes nothing.
            if (this.tempContent != null && newItem != null)
            {
                newItem.Width = this.tempContent.Width;
                newItem.Height = this.tempContent.Height;
                Canvas.SetTop(newItem, Canvas.GetTop(this.tempContent));
                Canvas.SetLeft(newItem, Canvas.GetLeft(this.tempContent));
                DrawingView.RawArea.Children.Remove(this.tempContent);
                DrawingView.RawArea.Children.Add(newItem);
                // During a drag the new item becomes tempContent, so later moves keep stretching
                // it; otherwise the reference is cleared.
                this.tempContent = this._dragInProgress ? newItem : null;
                return true;
            }

            return false;
        }
        #endregion

        private void RawAreaOnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Hit test by IsMouseOver across all FrameworkElement children; with nothing under the
            // pointer, marking the event handled suppresses the menu.
            FrameworkElement clickedItem = this.DrawingView.RawArea.Children.OfType<FrameworkElement>().ToList().FirstOrDefault(c => c.IsMouseOver);
            e.Handled = clickedItem == null;
            if (clickedItem != null)
            {
                DrawingItemWrapper selectedItem = (DrawingItemWrapper)clickedItem;
                // Right-clicking an unselected item first selects it through ProcessSelect, where
                // modifiers apply; right-clicking a selected item keeps the whole selection, so
                // the menu acts on every selected item.
                if (!this.ViewModel.SelectionManager.SelectedItems.Contains(selectedItem.ToyViewModel))
                {
                    //select the item
                    this.ProcessSelect(selectedItem.YieldList());
                }
                // Menu entries are rebuilt each time from the actions common to the current
                // selection.
                ContextMenuHelper.PopulateMenuItems(DrawingItemUserActionHelper.GetCommonUserActionsForDrawingItems(this.ViewModel.SelectionManager.SelectedItems, this.ViewModel), DrawingView.RawArea.ContextMenu, null);
            }
        }

        #region Click Handlers

        /// <summary>
        /// Refreshing the collection view makes it re-evaluate its sort and filter over the undo
        /// history.
        /// </summary>
        private void RefreshUndoHistory(object sender, RoutedEventArgs e)
        {
            ((ICollectionView)UndoSortedCollection.Collection).Refresh();
        }
        private void MenuItem_OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            // Raising the notification as the submenu opens makes bindings re-read DrawingsInJob.
            this.ViewModel.RaisePropertyChanged("DrawingsInJob");
        }

        private void ToolbarButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Toolbar buttons leave edit mode directly, without the LockEditItem check that mouse
            // presses and Escape make.
            ViewModel.DisableEditMode();
        }

        private void RadDocking_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Hands the loaded docking control to the workspace manager resolved from the
            // container.
            var wsm = IoC.Current.Container.GetInstance<IWorkspaceManager>();
            wsm.OnDockingLoaded(sender, false);
        }

        private void ZoomIn_OnClick(object sender, RoutedEventArgs e)
        {
            this.ViewModel.DrawingViewModel.ViewModel.StepZoom(true);
        }

        private void ZoomOut_OnClick(object sender, RoutedEventArgs e)
        {
            this.ViewModel.DrawingViewModel.ViewModel.StepZoom(false);
        }

        private void ZoomFit_OnClick(object sender, RoutedEventArgs e)
        {
            // Same background refit as the F shortcut.
            Task.Run(this.RefitAndCenterView);
        }

        private void RefitAndCenterView()
        {
            // Runs off the UI thread, since both callers use Task.Run, and touches UI elements
            // only inside dispatcher.Invoke. The first step sets DisplayFactor to the smaller
            // ratio of viewport to page: a viewport of 800x600 and a page of 1000x500 give 0.8 and
            // 1.2, so 0.8. After a second wait, the scroll offsets are centred on the scrollable
            // extents, as on first display.
            var dispatcher = IoC.Current.Container.GetInstance<IDispatcher>();
            dispatcher.Wait();

            dispatcher.Invoke(() =>
            {
                var drawingViewModel = this.ViewModel.DrawingViewModel.ViewModel;
                double widthFactor = this.ScrollViewer.ViewportWidth / drawingViewModel.PageWidth;
                double heightFactor = this.ScrollViewer.ViewportHeight / drawingViewModel.PageHeight;
                drawingViewModel.DisplayFactor = Math.Min(widthFactor, heightFactor);
            });

            dispatcher.Wait();

            dispatcher.Invoke(() =>
            {
                this.ScrollViewer.ScrollToHorizontalOffset(this.ScrollViewer.ScrollableWidth / 2.0);
                this.ScrollViewer.ScrollToVerticalOffset(this.ScrollViewer.ScrollableHeight / 2.0);
            });
        }

        protected override void UpdateCursor()
        {
            // BeginInvoke queues the cursor change on the UI thread, setting the view model's
            // OverrideCursor to the arrow cursor from the cursor manager.
            this.Dispatcher.BeginInvoke(new Action(
                () => this.ViewModel.OverrideCursor = (Cursor)IoC.Current.Container.GetInstance<ICursorManager>()
                    .GetCursor(SaCursors.Arrow)));

        }
        #endregion
    }
}
