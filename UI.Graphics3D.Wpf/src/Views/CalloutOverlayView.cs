/*
 * Keeps a WPF overlay canvas in step with the view model's list of callout cubby view models by
 * adding a view for each new entry and removing views whose entry has left the list. Setting the
 * data context registers for the CalloutsUpdated event and reconciles at once. New views either
 * get a position computed from their world anchor projected to the screen, or keep their stored
 * position. A graphics update is then requested for each one. Views added while AppReady is false
 * are queued until the application-ready event. While loaded, key, window-activation and prompt
 * events refresh the cursor: arrow with Shift, pan otherwise.
 */
using System;
using System.Collections.Generic;
using System.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prism.Events;
using UI.BusinessLogic;
using UI.BusinessLogic.Event;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Managers;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Graphics3D.ViewModels;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Managers;
using UI.Interfaces.UI;
using UI.WpfCore.Views;
using IEnumerableExtensions = GARSALIA.Core.IEnumerableExtensions;

namespace UI.Graphics3D.Views
{
    /// <summary>
    /// Interaction logic for CalloutOverlayView.xaml
    /// </summary>
    [Export]
    public partial class CalloutOverlayView : IView, IDisposable
    {
        /// <summary>
        /// Set to true both by the application-ready handler and by every reconciliation; while it
        /// is false, AddCallout queues views instead of placing them.
        /// </summary>
        public bool AppReady { get; set; }
        private CalloutOverlayViewModel _vm;
        private readonly IDisposable _appReadyToken;
        private IDisposable _calloutsUpdatedToken;

        public CalloutOverlayView()
        {
            InitializeComponent();
            // The null-conditional means nothing is registered when no IAppProjectNotify is
            // resolved, leaving the token null; Dispose allows for that.
            _appReadyToken = IoC.Current.Container.GetInstance<IAppProjectNotify>()?.RegisterAppEvent(AppProjectEvent.ApplicationReady, OnAppReadyEvent);
            DataContextChanged += CalloutOverlayView_DataContextChanged;
            Loaded += OnLoaded;
            MouseEnter += OnMouseEnter;
        }

        private void CalloutOverlayView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Expects a CalloutOverlayViewModel; the immediate reconciliation picks up callouts
            // that already exist before any update event fires.
            _vm = (CalloutOverlayViewModel)DataContext;
            _calloutsUpdatedToken = _vm.UpdateManager.Register(CalloutOverlayEvent.CalloutsUpdated, CalloutsChanged);
            CalloutsChanged();
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            UpdateCursor();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The Loaded and Unloaded handlers swap each other in, so subscriptions are made once
            // per load cycle and never stack.
            Loaded -= OnLoaded;
            Unloaded += OnUnloaded;
            var ea = IoC.Current.Container.GetInstance<IEventAggregator>();
            // With keepSubscriberReferenceAlive set to true, the aggregator holds these handlers
            // strongly, so the tokens must be disposed on unload.
            var token = ea.GetEvent<PreviewKeyUp>().Subscribe((key) => UpdateCursor(), ThreadOption.UIThread, true);
            _cursorTokens.Add(token);
            token = ea.GetEvent<PreviewKeyDown>().Subscribe((key) => UpdateCursor(), ThreadOption.UIThread, true);
            _cursorTokens.Add(token);
            token = ea.GetEvent<MainWindowActivatedEvent>().Subscribe(_ => UpdateCursor(), ThreadOption.UIThread, true);
            _cursorTokens.Add(token);
            // Uses the default thread option, which is acceptable because UpdateCursor posts its
            // work to the dispatcher.
            _cursorTokens.Add(ea.GetEvent<OverridePromptChanged>().Subscribe(_ => UpdateCursor()));
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= OnUnloaded;
            Loaded += OnLoaded;
            _cursorTokens.ForEach(t => t.Dispose());
            _cursorTokens.Clear();
        }

        private void UpdateCursor()
        {
            // Only acts while the pointer is over the overlay; OnMouseEnter handles the moment it
            // enters.
            if (!IsMouseOver)
            {
                return;
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var modifierKeys = (UI.Interfaces.UI.ModifierKeys)Enum.Parse(typeof(System.Windows.Input.ModifierKeys), Keyboard.Modifiers.ToString());
                // Only an exact match with Shift gives the arrow; no modifier, or Shift combined
                // with another key, gives the pan cursor.
                Cursor = (Cursor)CursorManager.GetCursor(modifierKeys == UI.Interfaces.UI.ModifierKeys.Shift ? SaCursors.Arrow : SaCursors.Pan);
            }));
        }

        /// <summary>
        /// Placement actions deferred until the application-ready event, which runs them in order
        /// and then clears the list.
        /// </summary>
        private readonly List<Action> onReady = new List<Action>();
        
        private readonly IDispatcher _dispatcher = IoC.Current.Container.GetInstance<IDispatcher>();

        private readonly List<IDisposable> _cursorTokens = new List<IDisposable>();
        
        /// <summary>
        /// Resolved lazily on first use and cached.
        /// </summary>
        protected ICursorManager CursorManager => _cursorManager ?? (_cursorManager = IoC.Current.Container.GetInstance<ICursorManager>());
        private ICursorManager _cursorManager;

        private async void CalloutsChanged()
        {
            // Because this flag is set first, callouts added during this pass go straight to the
            // canvas rather than the onReady queue.
            AppReady = true;
            await _dispatcher.BeginInvoke(async () =>
                                          {
                                              // Two set differences: if the canvas holds A and B
                                              // and the list is B and C, then C is added, A is
                                              // removed and B is untouched.
                                              var oldCalloutVms = Overlay.Children.OfType<CalloutViewBase>().Select(c => c.CalloutCubbyViewModel).ToList(); 
                                              var newCallouts = _vm.CalloutCubbyVms.Except(oldCalloutVms).ToList();
                                              var oldCallouts = oldCalloutVms.Except(_vm.CalloutCubbyVms).ToList();
                                              foreach (var newCallout in newCallouts)
                                              {
                                                  // Awaited one at a time, so each placement finishes
                                                  // before the next callout is measured.
                                                  await AddCallout(newCallout);
                                              }

                                              foreach (var oldCallout in oldCallouts)
                                              {
                                                  Overlay.Children.Remove(Overlay.Children.OfType<CalloutViewBase>().FirstOrDefault(i => i.CalloutCubbyViewModel == oldCallout));
                                              }
                                          });
        }

        public double OverlayWidth => ActualWidth;

        public double OverlayHeight => ActualHeight;

        /// <summary>
        /// Disposes its own registration first, so the handler runs once. Queued actions run before
        /// AppReady is set.
        /// </summary>
        private async Task OnAppReadyEvent(object param)
        {
            _appReadyToken.Dispose();
            onReady.ForEach(r => r());
            AppReady = true;
            onReady.Clear();
        }

        private async Task AddCallout(CalloutCubbyViewModel cubbyVm)
        {
            CalloutViewBase newView;
            // Regional value toys get the slim view; every other toy gets the full callout view.
            if (cubbyVm.CalloutToyViewModel is CalloutRegionalValueToyViewModel)
            {
                newView = new CalloutSlimView(cubbyVm, _vm);
            }
            else
            {
                newView = new CalloutView(cubbyVm, _vm);
            }

            if (AppReady)
            {
                // A callout without an initial overlay position is placed automatically; one that
                // has a position keeps it.
                await AddCalloutToCanvas(newView, !cubbyVm.CalloutToyViewModel.InitialOverlayPosition);
            }
            else
            {
                // The deferred placement is posted through the dispatcher once the
                // application-ready event arrives.
                onReady.Add(() => _dispatcher.BeginInvoke(async () => await AddCalloutToCanvas(newView, !cubbyVm.CalloutToyViewModel.InitialOverlayPosition)));
            }
        }

        private async Task AddCalloutToCanvas(CalloutViewBase newCalloutView, bool useAutoMargin)
        {
            if (useAutoMargin)
            {
                // Fallback of 50 pixels from the top-left when the callout has no anchor.
                double margin_x = 50;
                double margin_y = 50;
                var anchor = newCalloutView.CalloutToyViewModel.DataVM.CalloutInfo.GetAnchor();
                if (anchor != null)
                {
                    // Measured and arranged against the overlay size so DesiredSize is valid
                    // before the view is on the canvas.
                    newCalloutView.Measure(RenderSize);
                    newCalloutView.Arrange(new Rect(RenderSize));
                    var width = newCalloutView.DesiredSize.Width;
                    var height = newCalloutView.DesiredSize.Height;
                    var pos = await FindBestCalloutPosition(anchor, width, height);
                    margin_x = pos.X;
                    margin_y = pos.Y;
                }
                
                // Stored as fractions of the overlay size, so a left edge of 200 px on an 800 px
                // overlay becomes 0.25.
                newCalloutView.CalloutToyViewModel.ViewRelativeLeft = margin_x / OverlayWidth;
                newCalloutView.CalloutToyViewModel.ViewRelativeTop = margin_y / OverlayHeight;
            }
            // Marks the callout as positioned so later additions of the same toy keep its
            // position.
            newCalloutView.CalloutToyViewModel.InitialOverlayPosition = true;
            Overlay.Children.Add(newCalloutView);
            _vm.Facade.RequestGraphicsUpdateForObjects(IEnumerableExtensions.Yield(newCalloutView.CalloutToyViewModel));
        }

        private async Task<Point> FindBestCalloutPosition(GARSALIA.Core.NVector anchorPointInWorld, double calloutWidth, double calloutHeight)
        {
            var screenGraphAnchor = default(GARSALIA.Core.NPoint);
            // The world-to-screen projection runs on a thread pool thread, and the result is read
            // after the await.
            await Task.Run(() =>
                           {
                               screenGraphAnchor = _vm.GraphicsPaneViewModel.GraphicsPane.ConvertWorldToUILayout(IEnumerableExtensions.Yield(anchorPointInWorld), 0, 0).First();
                           });
            // Puts the callout's bottom-right corner 30 px up and left of the anchor. An anchor at
            // (400,300) with a 120×80 callout gives (250,190); an anchor at (100,50) gives
            // (-50,-60), which is clamped to (0,0).
            var x = (screenGraphAnchor.x - calloutWidth - 30).Clamp(0, OverlayWidth - calloutWidth);
            var y = (screenGraphAnchor.y - calloutHeight - 30).Clamp(0, OverlayHeight - calloutHeight);
            return new Point(x, y);
        }

        private void OverlayCanvas_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Size changes that arrive before a data context is set are ignored.
            if (_vm == null)
            {
                return;
            }
            if (_vm.CalloutCubbyVms.Any())
            {
                if (!_vm.GraphicsPaneViewModel.AutoArrangeCallouts)
                {
                    // When auto-arrange is off, each callout re-clamps its own position to the new
                    // size. The callouts are then redrawn at the maximum update level.
                    Overlay.Children.OfType<CalloutViewBase>().ForEach(c => c.SetClampedPosition());
                }
                _vm.GraphicsPaneViewModel.GraphicsPane.UpdateGraphicsForObjects(_vm.CalloutCubbyVms.Select(cvm => cvm.ToyViewModel), GARSALIA.GraphicsPanes.GraphicsPaneUpdateLevels.UPDATELEVEL_MAX);
            }
        }

        public void Dispose()
        {
            // Both tokens can be null: one when no notifier is resolved, the other when no data
            // context was ever set.
            _appReadyToken?.Dispose();
            _calloutsUpdatedToken?.Dispose();
        }
    }
}
