/*
 * Hosts a 3D graphics pane inside a WPF control. When the data context is first set, it asks the
 * facade's pane manager to create a pane attached to its Border, hands that pane to the view
 * model, and subscribes to keyboard, window-activation and polygon-select events plus context-menu
 * requests. Mouse down records the press point and starts watching movement. Moving past a small
 * scaled threshold marks a drag, and mouse up clears it. The drag flag, the poly-select flag, the
 * pressed mouse buttons and the shared key-state count together pick the cursor. Dispose releases
 * the subscriptions, the view model and the context-menu registration.
 */
using System;
using System.Collections.Generic;
using System.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GARSALIA.Core;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using Prism.Events;
using UI.BusinessLogic;
using UI.Graphics3D.GraphicsTranslatorSets;
using UI.Graphics3D.Models;
using UI.Graphics3D.ViewModels;
using UI.Injection;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Managers;
using UI.Interfaces.UI;
using UI.Settings;
using UI.Settings.Base;
using UI.WpfCore.Controls;
using gc = UI.Interfaces.Managers.SaCursors;
using gps = UI.Graphics3D.Models.GraphicsKeyStateManager;
using Key = UI.Interfaces.UI.Key;
using ModifierKeys = System.Windows.Input.ModifierKeys;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Point = System.Windows.Point;

namespace UI.Graphics3D.Views
{
    [Export(typeof(GraphicsPaneView))]
    public partial class GraphicsPaneView : UserControl, IGraphicsPaneView, IView, IDisposable
    {
        #region [  Fields  ]


        private GraphicsPaneViewModel _vm;
        /// <summary>
        /// Two units multiplied by the display scale factor and read fresh on each use; at a factor
        /// of 1.5 the threshold is 3, so a move of 3 along either axis counts as a drag.
        /// </summary>
        private static double DragThreshold { get { return ApplicationRuntimeState.Instance.DisplayScaleFactor * 2; } }
        /// <summary>
        /// PointPastThreshold compares against this both to detect a drag and to suppress the
        /// context menu once the pointer has moved.
        /// </summary>
        private Point mouseDownPoint; //The last mouse down point
        /// <summary>
        /// Set once movement after a press crosses the threshold, cleared on mouse up; it only
        /// affects cursor choice.
        /// </summary>
        private bool _inDrag;
        private ICursorManager _cursorManager;
        /// <summary>
        /// Registration with the view model's event manager, kept apart from _tokens and disposed
        /// on its own in Dispose.
        /// </summary>
        private IDisposable _contextMenuToken;
        private IEventAggregator _aggregator;

        /// <summary>
        /// Mirrors the last PolySelectMode event; it drives the lasso cursors and lets a left
        /// double-click complete the polygon.
        /// </summary>
        private bool _inPolySelect;

        #endregion


        #region [  Properties  ]

        /// <summary>
        /// Resolved from the IoC container on first use and cached for later calls.
        /// </summary>
        private ICursorManager CursorManager
        {
            get
            {
                return _cursorManager ?? (_cursorManager = IoC.Current.Container.GetInstance<ICursorManager>());
            }
        }

        /// <summary>
        /// Resolved lazily from the IoC container like CursorManager and reused for every
        /// subscription.
        /// </summary>
        private IEventAggregator Aggregator
        {
            get
            {
                return _aggregator ?? (_aggregator = IoC.Current.Container.GetInstance<IEventAggregator>());
            }
        }

        /// <summary>
        /// The Border from XAML, handed to AddPane as the element the graphics surface attaches to.
        /// </summary>
        public Border AttachPoint
        {
            get { return Container; }
        }

        public object Host { get; set; }
        /// <summary>
        /// Reads through _vm, so it is only usable after the data context has been set.
        /// </summary>
        public IGraphicsPane GraphicsPane { get { return _vm.GraphicsPane; } }
        public IGraphicsPaneViewModel GraphicsPaneViewModel { get { return _vm; } }
        /// <summary>
        /// When true, a right-button drag keeps the default cursor instead of switching to Orbit.
        /// </summary>
        public bool DisableOrbitCursor { get; set; }
        #endregion



        /// <summary>
        /// The handler detaches itself after its first run, so the pane is created at most once per
        /// view.
        /// </summary>
        public GraphicsPaneView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        #region [  Cosistency Methods  ]

        /// <summary>
        /// Aggregator subscription tokens created in OnDataContextChanged and disposed and cleared
        /// in Dispose.
        /// </summary>
        private readonly List<IDisposable> _tokens = new List<IDisposable>();
        /// <summary>
        /// Keeps the axis triad a fixed 170-unit square inset 20 units from the top and right
        /// edges, expressed as fractions of the control size with 1 at the top and right.
        /// </summary>
        public void ResizeTriad()
        {
            var width = ActualWidth;
            var height = ActualHeight;

            // Clamping at 190 keeps bottom and left from going negative; at exactly 190 they
            // become 0, so the triad reaches the opposite edges.
            if (width < 190)
                width = 190;
            if (height < 190)
                height = 190;

            // With width 400 and height 300: top = 1 - 20/300 ≈ 0.933, bottom = 1 - 190/300 ≈
            // 0.367, left = 1 - 190/400 = 0.525, right = 1 - 20/400 = 0.95.
            var top = 1 - (20 / height);
            var bottom = 1 - (190 / height);
            var left = 1 - (190 / width);
            var right = 1 - (20 / width);

            GraphicsPane.AxisTriadWindowRect = new WindowRect { Top = (float)top, Bottom = (float)bottom, Left = (float)left, Right = (float)right };

        }
        /// <summary>
        /// Expects the new DataContext to be a GraphicsPaneViewModel; the cast and the facade
        /// lookup happen before any pane exists.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _vm = (GraphicsPaneViewModel)DataContext;
            var facade = _vm.Facade;

            var factory = IoC.GetInstance<IGraphicsProviderFactory>();

            // The pane manager receives the view model's filtered pane, a translator set built
            // from the facade and view model, the Border to attach to, the view model, the
            // graphics-effects setting, the building units and the provider factory.
            var pane = facade.GraphicsPaneMgr.AddPane(_vm.FilteredPane,
                                                          GraphicsTranslatorSetFactory.GetTranslatorSet(facade,
                                                                                                        _vm),
                                                          AttachPoint, _vm,
                                                          OverwriteSettingsProfile<ApplicationSettings>.Instance.
                                                              GraphicsEffects, facade.Building.Converter.BuildingUnits, factory);

            // If no pane comes back, nothing is subscribed; the handler still detaches below, so
            // there is no later retry.
            if (pane != null)
            {
                // Updates are paused while the triad rect, view model and handlers are set up, and
                // resumed only after all wiring is done. The fixed rect holds until the first
                // SizeChanged recomputes it.
                pane.PauseGraphicalUpdates();
                pane.AxisTriadWindowRect = new WindowRect { Top = 0.98f, Bottom = 0.84f, Left = 0.85f, Right = 0.98f };
                _vm.SetPane(pane);

                // The true argument keeps each handler strongly referenced by the aggregator; the
                // returned tokens are what Dispose uses to unsubscribe.
                _tokens.Add(Aggregator.GetEvent<PreviewKeyDown>().Subscribe(_ => UpdateCursor(), true));
                _tokens.Add(Aggregator.GetEvent<PreviewKeyUp>().Subscribe(_ => UpdateCursor(), true));
                _tokens.Add(Aggregator.GetEvent<MainWindowActivatedEvent>().Subscribe(_ => ResetState(), true));
                _tokens.Add(Aggregator.GetEvent<PolySelectMode>().Subscribe(UpdatePolyMode, true));
                _tokens.Add(Aggregator.GetEvent<PolySelectModeCancel>().Subscribe(_ => CancelCurrentPolySelect(), true));
                _tokens.Add(Aggregator.GetEvent<OverridePromptChanged>().Subscribe(_ => UpdateCursor()));
                // Context-menu requests raised by the pane arrive here with the object under the
                // pointer.
                _contextMenuToken = _vm.EventManager.Register(GraphicsPaneEvent.RequestContextMenu, o => ShowContextMenu(o));
                SizeChanged += (o, args) => ResizeTriad();
                GraphicsPane.ResumeGraphicalUpdates();
            }

            // Detaching here makes later data-context changes leave the existing pane and
            // subscriptions untouched.
            DataContextChanged -= OnDataContextChanged;
        }



        #endregion


        #region [  IDisposable  ]

        /// <summary>
        /// Tokens are disposed before the list is cleared so every subscription is ended; _vm and
        /// the menu token are null-checked because the pane setup may never have run.
        /// </summary>
        public void Dispose()
        {
            _tokens.ForEach(t => t.Dispose());
            _tokens.Clear();
            _vm?.Dispose();
            _contextMenuToken?.Dispose();
        }

        #endregion



        #region [  Event Handlers  ]

        private async void Container_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            //Since we are actually handling all the context menu logic in ShowContextMenu, we should not do anything here.
            e.Handled = true;
        }

        /// <summary>
        /// Ignores the request if the pointer has moved since the press or if the object is not a
        /// data tree node; otherwise the menu is built and opened through the dispatcher.
        /// </summary>
        private async void ShowContextMenu(object o)
        {
            // Mouse.GetPosition has to run on the UI thread, so the check is marshalled through
            // the Container's dispatcher.
            if (Container.Dispatcher.Invoke(() => PointPastThreshold(Mouse.GetPosition(this))))                //If we have moved past the threshold, do not show the context menu
                return;

            var treeNode = o as IDataTreeNode;
            if (treeNode == null)
                return;

            // Builds the menu on the dispatcher. It shows a single-node menu when the clicked node
            // is not selected or is the only selection, and a menu for the whole selection
            // otherwise; with three nodes selected, a right-click on one of them lists actions for
            // all three.
            IoC.Current.Container.GetInstance<IDispatcher>().Invoke(() =>
                                                                        {
                                                                            bool contextFound = false;
                                                                            var itemsList = new List<IUserAction>();

                                                                            if (!_vm.Facade.SelectionManager.IsSelected(treeNode) ||
                                                                                _vm.Facade.SelectionManager.SelectedCubbyViewModels.Count == 1)
                                                                            {
                                                                                // When the node's Descriptor yields ambiguous toys,
                                                                                // each toy gets its own submenu instead of the
                                                                                // node's own actions.
                                                                                var decorator =
                                                                                    treeNode.Descriptor as IToyViewModel;

                                                                                var toys = decorator.GetAmbiguousToys();
                                                                                if (toys.Count > 0)
                                                                                {
                                                                                    // The old items are cleared here because submenus
                                                                                    // are added directly to the menu rather than through
                                                                                    // PopulateMenuItems.
                                                                                    Container.ContextMenu.Items.Clear();

                                                                                    foreach (var toy in toys)
                                                                                    {
                                                                                        List<IUserAction> toyItemsList = new List<IUserAction>();
                                                                                        toyItemsList.AddRange(toy.GetMenuItems());
                                                                                        var subMenuItem = new MenuItem
                                                                                            {
                                                                                                Header = toy.GetToy().Name
                                                                                            };
                                                                                        Container.ContextMenu.Items.Add(subMenuItem);
                                                                                        if (toyItemsList.Count > 0)
                                                                                        {
                                                                                            // Each submenu's actions take as context the view
                                                                                            // model of that toy's first holder, not the clicked
                                                                                            // node.
                                                                                            toyItemsList.SetContextOnUserActions(new List<IDataTreeNode>() { _vm.Facade.ViewModelForCubby(toy.GetToy().GetFirstHolderOfMe()) });
                                                                                            toyItemsList.PopulateMenuItems(subMenuItem, toy);
                                                                                        }
                                                                                    }
                                                                                    // Set even if every submenu came out empty, so the
                                                                                    // menu still opens with only headers.
                                                                                    contextFound = true;
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Collects the distinct user actions for the clicked
                                                                                    // node alone.
                                                                                    itemsList.AddRange(
                                                                                                    ContextMenuHelper.GetDistinctUserActionsFor(
                                                                                                        (treeNode as ICubbyViewModel).
                                                                                                            YieldList
                                                                                                            (), false));

                                                                                    // An unselected node becomes the explicit action
                                                                                    // context; when it is the single selected node, no
                                                                                    // context is set here.
                                                                                    if (!_vm.Facade.SelectionManager.IsSelected(treeNode))
                                                                                    {
                                                                                        itemsList.SetContextOnUserActions(new List<IDataTreeNode>() { treeNode });
                                                                                    }


                                                                                    // PopulateMenuItems reports whether it added
                                                                                    // anything, and that result decides below whether
                                                                                    // the menu opens.
                                                                                    contextFound = itemsList.PopulateMenuItems(Container.ContextMenu);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                itemsList.AddRange(
                                                                                        ContextMenuHelper.GetDistinctUserActionsFor(
                                                                                            _vm.Facade.SelectionManager.
                                                                                                SelectedCubbyViewModels, false));

                                                                                contextFound = itemsList.PopulateMenuItems(Container.ContextMenu);
                                                                            }

                                                                            // While SelectionManager.Context is set,
                                                                            // Container_OnPreviewMouseDown swallows presses;
                                                                            // ContextMenu_Closed clears it again.
                                                                            if (contextFound)
                                                                            {
                                                                                Container.ContextMenu.Background = Application.Current.TryFindResource("MenuBackgroundBrush") as Brush;
                                                                                _vm.Facade.SelectionManager.Context = treeNode;
                                                                            }

                                                                            // Assigning false also closes a menu that is still
                                                                            // open from an earlier request.
                                                                            Container.ContextMenu.IsOpen = contextFound;
                                                                        });
        }

        /// <summary>
        /// Clearing the context lets mouse presses reach the pane again after the menu goes away.
        /// </summary>
        void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            _vm.Facade.SelectionManager.Context = null;
        }


        /// <summary>
        /// Every press records its position, clears the shared key state and starts drag detection.
        /// </summary>
        private void Container_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            mouseDownPoint = e.GetPosition(this);
            ResetState();


            // A left double-click in poly-select mode closes the polygon; the Control, Shift and
            // Alt states fill the last three flags, and the first two are always false here.
            if (e != null && e.ClickCount == 2 && _inPolySelect && e.ChangedButton == MouseButton.Left)
            {
                var mods = Keyboard.Modifiers;
                GraphicsPane.CompleteCurrentPolySelect(new GraphicalSelectionMethod(false, false, (mods & ModifierKeys.Control) != 0, (mods & ModifierKeys.Shift) != 0, (mods & ModifierKeys.Alt) != 0));
            }
            // Removed either when the threshold is first crossed or on mouse up.
            MouseMove += Container_OnMouseMove;
        }

        private void Container_OnMouseMove(object sender, MouseEventArgs e)
        {
            var tempPoint = e.GetPosition(this);
            if (PointPastThreshold(tempPoint))
            {
                _inDrag = true;
                // Detaching after the first crossing sets the drag once per press instead of on
                // every move.
                MouseMove -= Container_OnMouseMove;
                UpdateCursor();
            }

        }

        /// <summary>
        /// Ends any drag and refreshes the cursor so drag-only cursors such as PanFast or Orbit
        /// revert.
        /// </summary>
        private void Container_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            _inDrag = false;
            MouseMove -= Container_OnMouseMove;
            UpdateCursor();
        }
        #endregion



        #region [  Helpers  ]
        /// <summary>
        /// Each axis is tested on its own rather than by distance: with a threshold of 2, a move of
        /// (1.5, 2) counts because Y reaches 2.
        /// </summary>
        private bool PointPastThreshold(Point curPt)
        {
            var diffX = Math.Abs(curPt.X - mouseDownPoint.X);
            var diffY = Math.Abs(curPt.Y - mouseDownPoint.Y);
            return (diffX >= DragThreshold || diffY >= DragThreshold);
        }

        /// <summary>
        /// Called from aggregator events as well as mouse handlers, so the work is marshalled onto
        /// the Container's dispatcher before reading mouse and keyboard state.
        /// </summary>
        private void UpdateCursor()
        {
            Container.Dispatcher.Invoke(new Action(() =>
                                                       {
                                                           // Number of keys tracked by the shared key-state
                                                           // manager; only 0 and 1 pick special cursors, and
                                                           // two or more keys keep the default.
                                                           var keyCount = gps.GetKeyState().Count;
                                                           // Default when no rule below matches: the lasso in
                                                           // poly-select mode, otherwise the arrow.
                                                           var cursor = _inPolySelect ? gc.PolygonalLasso : gc.Arrow;

                                                           var leftButton = Mouse.LeftButton == MouseButtonState.Pressed;
                                                           var middleButton = Mouse.MiddleButton == MouseButtonState.Pressed;
                                                           var rightButton = Mouse.RightButton == MouseButtonState.Pressed;

                                                           // With no keys, the right button wins over the
                                                           // middle: Orbit needs a right-only drag, Dolly needs
                                                           // middle without left, and PanFast needs a left drag
                                                           // outside poly-select mode.
                                                           if (keyCount == 0)
                                                           {
                                                               if (rightButton)
                                                               {
                                                                   if (!leftButton && !middleButton && !DisableOrbitCursor && _inDrag)
                                                                   {
                                                                       cursor = gc.Orbit;
                                                                   }
                                                               }
                                                               else if (middleButton)
                                                               {
                                                                   if (!leftButton)
                                                                   {
                                                                       cursor = gc.Dolly;
                                                                   }
                                                               }
                                                               else if (_inPolySelect)
                                                               {
                                                                   cursor = gc.PolygonalLasso;
                                                               }
                                                               else if (leftButton && _inDrag)
                                                               {
                                                                   cursor = gc.PanFast;
                                                               }
                                                           }
                                                           else if (keyCount == 1)
                                                           {
                                                               // Space as the single key gives Dolly with the left
                                                               // button held and Zoom otherwise.
                                                               if (Keyboard.IsKeyDown(System.Windows.Input.Key.Space))
                                                               {
                                                                   cursor = leftButton ? gc.Dolly : gc.Zoom;
                                                               }
                                                               else
                                                               {
                                                                   // Matches only when exactly Alt or exactly Control
                                                                   // is held; any other modifier combination keeps the
                                                                   // default cursor.
                                                                   switch (Keyboard.Modifiers)
                                                                   {
                                                                       // Alt with the left button shows a remove cursor,
                                                                       // the lasso variant in poly mode or the arrow
                                                                       // variant while dragging; Alt without the left
                                                                       // button shows Orbit.
                                                                       case ModifierKeys.Alt:
                                                                           var isPoly = _inPolySelect;

                                                                           if (leftButton)
                                                                           {
                                                                               if (isPoly)
                                                                               {
                                                                                   cursor = gc.PolygonalLassoRemove;
                                                                               }
                                                                               else if (_inDrag)
                                                                               {
                                                                                   cursor = gc.ArrowRemove;
                                                                               }
                                                                           }
                                                                           else
                                                                           {
                                                                               cursor = gc.Orbit;
                                                                           }
                                                                           break;
                                                                       // Control with the right button shows Roll, and with
                                                                       // the left button the plain arrow.
                                                                       case ModifierKeys.Control:
                                                                           if (rightButton)
                                                                           {
                                                                               cursor = gc.Roll;
                                                                           }
                                                                           else if (leftButton)
                                                                           {
                                                                               cursor = gc.Arrow;
                                                                           }
                                                                           break;
                                                                   }

                                                               }
                                                           }

                                                           // The cursor manager maps the chosen cursor value to
                                                           // a WPF Cursor, which is then applied to the whole
                                                           // Container.
                                                           Container.Cursor = (Cursor) CursorManager.GetCursor(cursor);
                                                       }));
        }

        /// <summary>
        /// Runs on every mouse press, on pointer entry and when the main window is activated, so
        /// the cursor is recomputed from a cleared key state.
        /// </summary>
        private void ResetState()
        {
            gps.ResetKeyState();
            UpdateCursor();
        }

        /// <summary>
        /// Keeps the local flag and the pane's poly-select setting in step, then refreshes the
        /// cursor for the new mode.
        /// </summary>
        private void UpdatePolyMode(bool isOn)
        {
            _inPolySelect = isOn;
            _vm.GraphicsPane.EnablePolySelect = isOn;
            UpdateCursor();
        }

        private void CancelCurrentPolySelect()
        {
            _vm.GraphicsPane.CancelCurrentPolySelect();
        }



        /// <summary>
        /// Clears any key state left over from before the pointer entered the control.
        /// </summary>
        private void Container_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ResetState();
        }

        /// <summary>
        /// While a context menu's context is set, presses are marked handled in the tunnelling
        /// phase, so the bubbling mouse-down handlers here do not run.
        /// </summary>
        private void Container_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_vm.Facade.SelectionManager.Context != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The null check covers size changes that arrive before the data context has supplied a
        /// view model.
        /// </summary>
        private void Container_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_vm != null)
            {
                _vm.Width = ActualWidth;
                _vm.Height = ActualHeight;
            }
        }

        #endregion
    }
}
