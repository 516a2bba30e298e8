/*
 * Provides a borderless, DPI-aware dialog window base that takes its title, close behaviour and
 * lifecycle hooks from a dialog driver found in its DataContext. A Win32 message hook keeps a
 * private maximized/normal tracker up to date. The tracker is used when answering
 * WM_GETMINMAXINFO, which sizes a maximized window to the monitor's work area, pulls it in at an
 * auto-hidden taskbar's edge and updates InnerPadding. Inactive-frame activation messages start a
 * border and foreground flash animation. Key events are published through the event aggregator,
 * run through the window's shortcut stack, and any left unhandled are passed on to the owner
 * window.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Prism.Events;
using UI.BusinessLogic;
using UI.BusinessLogic.Helpers;
using UI.Graphics3D.Models;
using UI.Injection;
using UI.Interfaces.Dialogs;
using UI.Interfaces.Managers;
using UI.Interfaces.UI;
using UI.WpfCore.Behaviors;
using UI.WpfCore.Services;
using Application = System.Windows.Application;
using Key = UI.Interfaces.UI.Key;
using Thickness = System.Windows.Thickness;

namespace UI.WpfCore.WindowSupport
{
    /// <summary>
    /// Static helpers that read and change the DPI awareness of the whole process through native
    /// calls.
    /// </summary>
    public static class ModernUIHelper
    {
        /// <summary>
        /// On Windows 8.1 or later this reads the real per-process setting and throws
        /// Win32Exception on a nonzero result. On Vista or later only aware versus unaware can be
        /// told apart. Older systems are reported as SystemDpiAware without any native call.
        /// </summary>
        static ProcessDpiAwareness GetDpiAwareness()
        {
            if (OSVersionHelper.IsWindows8Point1OrGreater)
            {
                ProcessDpiAwareness dpiAwareness;
                int result = NativeMethods.GetProcessDpiAwareness(IntPtr.Zero, out dpiAwareness);
                if (result != 0)
                {
                    throw new Win32Exception(result);
                }
                return dpiAwareness;
            }
            if (OSVersionHelper.IsWindowsVistaOrGreater)
            {
                if (NativeMethods.IsProcessDPIAware() == false)
                {
                    return ProcessDpiAwareness.DpiUnaware;
                }

                return ProcessDpiAwareness.SystemDpiAware;
            }

            return ProcessDpiAwareness.SystemDpiAware;
        }
        /// <summary>
        /// The awareness is only changed while the process is still DpiUnaware. An already-aware
        /// process returns true only when it is per-monitor aware. Older systems, which
        /// GetDpiAwareness reports as SystemDpiAware, therefore return false without any call.
        /// </summary>
        public static bool TrySetPerMonitorDpiAware()
        {
            var dpiAwareness = GetDpiAwareness();
            if (dpiAwareness != ProcessDpiAwareness.DpiUnaware)
            {
                return dpiAwareness == ProcessDpiAwareness.PerMonitorDpiAware;
            }

            if (OSVersionHelper.IsWindows8Point1OrGreater)
            {
                // A zero result from the Windows 8.1 call counts as success.
                return NativeMethods.SetProcessDpiAwareness(ProcessDpiAwareness.PerMonitorDpiAware) == 0;
            }

            return NativeMethods.SetProcessDPIAware() == 0;
        }
    }
    /// <summary>
    /// The base for application dialogs. Its state (_innerWinStateTracker, _inFlash, _isClosed) is
    /// written from the Win32 hook and from WPF lifecycle events, so the hook must be attached in
    /// OnSourceInitialized before any of it is meaningful.
    /// </summary>
    public abstract class GarsaliaWindow : DpiAwareWindow, ISupportDialog, IGarsaliaWindow, IDisposable
    {
        /// <summary>
        /// Resolved once, when the type is first used. It is null if no container exists at that
        /// point, and the preview key handlers publish through it.
        /// </summary>
        private static readonly IEventAggregator _aggregator = IoC.Current?.Container.GetInstance<IEventAggregator>();

        /// <summary>
        /// When null, no PersistentWindowManager behavior is attached in Window_OnInitialized.
        /// </summary>
        private readonly string _persistenceKey;

        /// <summary>
        /// Subscription token for the override prompt change event.
        /// </summary>
        private IDisposable _cursorToken;
        public static readonly DependencyProperty InnerPaddingProperty =
            DependencyProperty.Register(nameof(InnerPadding), typeof(Thickness), typeof(GarsaliaWindow), new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// Set after a flash is raised and cleared in WindowFlash_Completed, so repeated activation
        /// messages during one flash do not start overlapping animations.
        /// </summary>
        private bool _inFlash;
        /// <summary>
        /// Only Maximized and Normal are ever stored here. It is written by WM_SYSCOMMAND and
        /// WM_WINDOWPOSCHANGED in WndProc and read by WmGetMinMaxInfo and AdjustWindowPadding.
        /// </summary>
        private WindowState _innerWinStateTracker;

        /// <summary>
        /// Set in OnClosed so that Dispose does not call Close on a window that has already closed.
        /// </summary>
        private bool _isClosed;
        public Thickness InnerPadding
        {
            get => (Thickness)GetValue(InnerPaddingProperty);
            set => SetValue(InnerPaddingProperty, value);
        }

        /// <summary>
        /// Passed to KeyboardService for every key event on this window.
        /// ForwardKeyEventIfApplicable passes null instead when there is no owner.
        /// </summary>
        public IKeyboardShortcutStack WindowShortcuts { get; } = new KeyboardShortcutStack();

        /// <summary>
        /// Because we aren't actually attached in the window tree, out hotkeys don't 
        /// work when we are the active windows. These hotkeys won't work even
        /// if we bind the commands explicitly. This is why we have to explicitly forward them. 
        /// </summary>
        public bool ForwardHotkeys { private get; set; } = true;

        /// <summary>
        /// Uses a Direct strategy, so only handlers on this window itself see the event. The
        /// constructor attaches OnWindowFlashBegun, and OnUnloaded detaches it.
        /// </summary>
        public static readonly RoutedEvent WindowFlashBegunEvent = EventManager.RegisterRoutedEvent(
            "WindowFlashBegun",
            RoutingStrategy.Direct,
            typeof(RoutedEventHandler),
            typeof(GarsaliaWindow));

        /// <summary>
        /// Binds Title to a Title property on the DataContext and wires the system caption
        /// commands. Maximize and restore share a can-execute check that needs a resizable mode,
        /// while minimize is allowed unless the mode is NoResize. SetupWindowClosingEvent runs here
        /// and again on each DataContext change, so a driver present at either point gets its
        /// CloseDialog hooked.
        /// </summary>
        protected GarsaliaWindow(string persistenceKey = null)
        {
            Style = Application.Current?.TryFindResource("ModernWindowStyle") as Style;
            ShowInTaskbar = false;

            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, OnCloseWindow));
            CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, OnMaximizeWindow,
                OnCanResizeWindow));
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand,
                                                   OnMinimizeWindow, OnCanMinimizeWindow));
            CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, OnRestoreWindow,
                OnCanResizeWindow));
            SetupWindowClosingEvent();

            DataContextChanged += GarsaliaWindow_DataContextChanged;

            _persistenceKey = persistenceKey;

            SetBinding(TitleProperty, "Title");

            Initialized += Window_OnInitialized;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            SourceInitialized += OnSourceInitialized;
            WindowFlashBegun += OnWindowFlashBegun;
        }

        /// <summary>
        /// Swaps the resource-bound BorderBrush and Foreground for fresh local brushes and animates
        /// them. Both are set back to resource references when the border animation completes.
        /// </summary>
        private void OnWindowFlashBegun(object sender, RoutedEventArgs e)
        {
            var inactiveColor = (Color)(Application.Current.FindResource("WindowBorderActiveColor") ?? Colors.Black);
            var activeColor = (Color)(Application.Current.FindResource("WindowBorderInactiveColor") ?? Colors.White);
            var foregroundColor = (Color)(Application.Current.TryFindResource("PrimaryForeground") ?? Colors.White);

            var borderBrush = new SolidColorBrush(inactiveColor);
            var foregroundBrush = new SolidColorBrush(foregroundColor);
            // The keyframes switch the border colour every 75 ms from 75 ms to 600 ms, giving
            // eight switches that end on the starting colour. The total duration is 1.1 s, and
            // FillBehavior.Stop drops the animated value when it ends.
            var colorAnimation = new ColorAnimationUsingKeyFrames
            {
                Duration = new Duration(new TimeSpan(0, 0, 0, 1, 100)),
                FillBehavior = FillBehavior.Stop
            };
            colorAnimation.KeyFrames.Add(new DiscreteColorKeyFrame(activeColor, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 75))));
            colorAnimation.KeyFrames.Add(new DiscreteColorKeyFrame(inactiveColor, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 150))));
            colorAnimation.KeyFrames.Add(new DiscreteColorKeyFrame(activeColor, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 225))));
            colorAnimation.KeyFrames.Add(new DiscreteColorKeyFrame(inactiveColor, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 300))));
            colorAnimation.KeyFrames.Add(new DiscreteColorKeyFrame(activeColor, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 375))));
            colorAnimation.KeyFrames.Add(new DiscreteColorKeyFrame(inactiveColor, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 450))));
            colorAnimation.KeyFrames.Add(new DiscreteColorKeyFrame(activeColor, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 525))));
            colorAnimation.KeyFrames.Add(new DiscreteColorKeyFrame(inactiveColor, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 600))));

            // Fades the foreground over 150 ms and repeats this 4 times, which takes 600 ms, in
            // step with the border switching. It also uses FillBehavior.Stop.
            var fontFade = new ColorAnimation(foregroundColor, (Color)(Application.Current.TryFindResource("ControlForegroundDisabledColor") ?? Colors.Black),
                new Duration(new TimeSpan(0, 0, 0, 0, 150)),
                FillBehavior.Stop)
            {
                RepeatBehavior = new RepeatBehavior(4)
            };
            // Only the border animation's completion is observed, so the cleanup and the reset of
            // _inFlash depend on its 1.1 s duration rather than on the font fade.
            colorAnimation .Completed += WindowFlash_Completed;

            BorderBrush = borderBrush;
            Foreground = foregroundBrush;

            foregroundBrush.BeginAnimation(SolidColorBrush.ColorProperty, fontFade);
            borderBrush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
        }

        /// <summary>
        /// Restores the dynamic resource references that OnWindowFlashBegun replaced with local
        /// brushes, and allows the next flash to start.
        /// </summary>
        private void WindowFlash_Completed(object sender, EventArgs e)
        {
            _inFlash = false;
            SetResourceReference(ForegroundProperty, "PrimaryForegroundBrush");
            SetResourceReference(BorderBrushProperty, "WindowBorderActiveBrush");
        }

        /// <summary>
        /// The HwndSource only exists once the native window is created, so the hook is attached
        /// here and not in the constructor.
        /// </summary>
        private void OnSourceInitialized(object sender, EventArgs e)
        {
            if (PresentationSource.FromVisual(this) is HwndSource hwndSource) hwndSource.AddHook(WndProc);
        }

        /// <summary>
        /// The return value is always IntPtr.Zero. Only WM_GETMINMAXINFO sets handled, so every
        /// other message still gets its default processing after the tracker updates below.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            var hwndHandle = IntPtr.Zero;
            // A flash is raised only when both lParam is zero and wParam is nonzero, and only if
            // no flash is already running.
            if (msg == NativeMethods.WM_NCACTIVATE && lParam == IntPtr.Zero)
            {
                if (wParam != IntPtr.Zero)
                {
                    if (!_inFlash)
                    {
                        RaiseWindowFlashBegunEvent();
                        _inFlash = true;
                    }
                }
            }
            // The min/max values are computed before the padding is updated, and both read the
            // same tracker state.
            if (msg == NativeMethods.WM_GETMINMAXINFO)
            {
                WmGetMinMaxInfo(hwnd, lParam);
                AdjustWindowPadding();
                handled = true;
            }
            if (msg == NativeMethods.WM_SYSCOMMAND)
            {
                // Clearing the low four bits lets wParam be compared with the SC_ constants
                // whatever those bits hold. Maximize and minimize both record Maximized, while
                // restore and move record Normal.
                var command = wParam.ToInt32() & 0xfff0;
                if (command == NativeMethods.SC_MAXIMIZE ||
                    command == NativeMethods.SC_MINIMIZE ||
                    command == NativeMethods.SC_RESTORE ||
                    command == NativeMethods.SC_MOVE)
                {
                    if (command == NativeMethods.SC_MAXIMIZE || command == NativeMethods.SC_MINIMIZE)
                    {
                        _innerWinStateTracker = WindowState.Maximized;
                        return hwndHandle;
                    }
                    _innerWinStateTracker = WindowState.Normal;
                    return hwndHandle;
                }
            }
            else if (msg == NativeMethods.WM_WINDOWPOSCHANGED)
            {
                // The window's real show state is read back after every position change, so the
                // tracker also follows changes that did not arrive through WM_SYSCOMMAND. This
                // branch is skipped when the message is WM_SYSCOMMAND because of the else-if.
                NativeMethods.WINDOWPLACEMENT wp;
                wp = new NativeMethods.WINDOWPLACEMENT();
                wp.length = Marshal.SizeOf(typeof(NativeMethods.WINDOWPLACEMENT));
                NativeMethods.GetWindowPlacement(hwnd, ref wp);
                if (wp.showCmd == NativeMethods.SW_SHOWMAXIMIZED)
                {
                    _innerWinStateTracker = WindowState.Maximized;
                    return hwndHandle;
                }
                _innerWinStateTracker = WindowState.Normal;
            }

            return hwndHandle;
        }

        /// <summary>
        /// Sets an inner padding of 7 on every side only when the tracker says Maximized and the
        /// taskbar state query returns zero. In every other case the padding is 0.
        /// </summary>
        private void AdjustWindowPadding()
        {
            if (_innerWinStateTracker != WindowState.Maximized)
            {
                InnerPadding = new Thickness(0);
                return;
            }
            var hWndTaskbar = NativeMethods.FindWindow("Shell_TrayWnd", null);
            var abd = new NativeMethods.APPBARDATA();

            abd.cbSize = Marshal.SizeOf(abd);
            abd.hWnd = hWndTaskbar;
            var taskbarAutoHide =
                Convert.ToBoolean(NativeMethods.SHAppBarMessage((int)ABMsg.ABM_GETSTATE, ref abd));
            if (!taskbarAutoHide)
            {
                InnerPadding = new Thickness(7);
            }
            else
            {
                InnerPadding = new Thickness(0);
            }
        }

        /// <summary>
        /// Classifies the taskbar rectangle by comparing its coordinates. For example,
        /// (0,0,40,1080) gives left, (0,0,1920,40) gives top, and (0,1040,1920,1080) gives bottom,
        /// because its top is greater than its left. Anything else is treated as right. Every
        /// branch assigns, so the starting -1 is never returned.
        /// </summary>
        private static int GetEdge(NativeMethods.RECT rc)
        {
            var uEdge = -1;

            if (rc.top == rc.left && rc.bottom > rc.right)
                uEdge = (int)ABEdge.ABE_LEFT;
            else if (rc.top == rc.left && rc.bottom < rc.right)
                uEdge = (int)ABEdge.ABE_TOP;
            else if (rc.top > rc.left)
                uEdge = (int)ABEdge.ABE_BOTTOM;
            else
                uEdge = (int)ABEdge.ABE_RIGHT;

            return uEdge;
        }

        /// <summary>
        /// Takes MINMAXINFO by value and returns the adjusted copy, which the caller must assign
        /// back.
        /// </summary>
        private static NativeMethods.MINMAXINFO AdjustWorkingAreaForAutoHide(IntPtr monitorContainingApplication,
            NativeMethods.MINMAXINFO mmi, double xScale,
            double yScale)
        {
            var hWndTaskbar = NativeMethods.FindWindow("Shell_TrayWnd", null);
            var hMonitorContainingTaskbar = NativeMethods.MonitorFromWindow(hWndTaskbar,
                (int)NativeMethods.MonitorOptions.MONITOR_DEFAULTTONEAREST);

            // Nothing changes when the taskbar is on a different monitor from the window.
            if (!monitorContainingApplication.Equals(hMonitorContainingTaskbar))
                return mmi;
            var abd = new NativeMethods.APPBARDATA();

            abd.cbSize = Marshal.SizeOf(abd);
            abd.hWnd = hWndTaskbar;

            // Fills abd.rc with the taskbar rectangle. The same structure is then reused for the
            // state query.
            NativeMethods.SHAppBarMessage((int)ABMsg.ABM_GETTASKBARPOS, ref abd);
            var uEdge = GetEdge(abd.rc);

            var taskbarAutoHide =
                Convert.ToBoolean(NativeMethods.SHAppBarMessage((int)ABMsg.ABM_GETSTATE, ref abd));

            if (!taskbarAutoHide)
                return mmi;

            // Two device-independent pixels are scaled to device pixels. At a scale of 1.5 this
            // gives 3. Convert.ToInt32 rounds halves to even, so at 1.25 the value 2.5 becomes 2.
            var autohideOffset = Convert.ToInt32(2.0 * xScale);
            var autohideVerticalOffset = Convert.ToInt32(2.0 * yScale);

            // Pulls the maximized bounds in from the taskbar's edge only. The left and top cases
            // also move the origin, while the right and bottom cases only shrink the size, leaving
            // a strip of the offset's width uncovered on that side.
            switch (uEdge)
            {
                case (int)ABEdge.ABE_LEFT:
                    mmi.ptMaxPosition.x += autohideOffset;
                    mmi.ptMaxTrackSize.x -= autohideOffset;
                    mmi.ptMaxSize.x -= autohideOffset;
                    break;
                case (int)ABEdge.ABE_RIGHT:
                    mmi.ptMaxSize.x -= autohideOffset;
                    mmi.ptMaxTrackSize.x -= autohideOffset;
                    break;
                case (int)ABEdge.ABE_TOP:
                    mmi.ptMaxPosition.y += autohideVerticalOffset;
                    mmi.ptMaxTrackSize.y -= autohideVerticalOffset;
                    mmi.ptMaxSize.y -= autohideVerticalOffset;
                    break;
                case (int)ABEdge.ABE_BOTTOM:
                    mmi.ptMaxSize.y -= autohideVerticalOffset;
                    mmi.ptMaxTrackSize.y -= autohideVerticalOffset;
                    break;
                default:
                    return mmi;
            }

            return mmi;
        }

        /// <summary>
        /// Fills the MINMAXINFO that Windows supplies at lParam. If no monitor is found, the
        /// structure is written back unchanged.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            var mmi = (NativeMethods.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(NativeMethods.MINMAXINFO));
            var monitor = NativeMethods.MonitorFromWindow(hwnd, (int)NativeMethods.MonitorOptions.MONITOR_DEFAULTTONEAREST);

            if (monitor != IntPtr.Zero)
            {
                var monitorInfo = new NativeMethods.MONITORINFO();
                NativeMethods.GetMonitorInfo(monitor, monitorInfo);
                var rcWorkArea = monitorInfo.rcWork;
                var rcMonitorArea = monitorInfo.rcMonitor;
                var rawDpiX = DpiInformation.WpfDpiX;
                var rawDpiY = DpiInformation.WpfDpiY;
                var xScale = rawDpiX / 96.0;
                var yScale = rawDpiY / 96.0;

                // The maximized position is the work area's offset from the monitor's origin. For
                // example, a 40-pixel taskbar at the top gives y = 40.
                mmi.ptMaxPosition.x = Convert.ToInt32(Math.Abs(rcWorkArea.left - rcMonitorArea.left));
                mmi.ptMaxPosition.y = Convert.ToInt32(Math.Abs(rcWorkArea.top - rcMonitorArea.top));

                // When maximized, the size is the work area. For example, a work area of
                // 0,0,1920,1040 gives 1920x1040. Otherwise the limit is the whole virtual screen,
                // scaled from device-independent to device pixels.
                if (_innerWinStateTracker == WindowState.Maximized)
                {
                    mmi.ptMaxSize.x = Convert.ToInt32(Math.Abs(rcWorkArea.right - rcWorkArea.left));
                    mmi.ptMaxSize.y = Convert.ToInt32(Math.Abs(rcWorkArea.bottom - rcWorkArea.top));
                }
                else
                {
                    mmi.ptMaxSize.x = Convert.ToInt32(SystemParameters.VirtualScreenWidth * xScale);
                    mmi.ptMaxSize.y = Convert.ToInt32(SystemParameters.VirtualScreenHeight * yScale);
                }

                // The drag-resize limit always matches the maximized size.
                mmi.ptMaxTrackSize.x = mmi.ptMaxSize.x;
                mmi.ptMaxTrackSize.y = mmi.ptMaxSize.y;

                // MinWidth and MinHeight are in device-independent units. For example, a MinWidth
                // of 300 at 144 DPI (scale 1.5) gives a minimum tracking width of 450 pixels.
                mmi.ptMinTrackSize.x = Convert.ToInt32(MinWidth * xScale);
                mmi.ptMinTrackSize.y = Convert.ToInt32(MinHeight * yScale);

                mmi = AdjustWorkingAreaForAutoHide(monitor, mmi, xScale, yScale);
            }

            // Copies the edited structure back into the native buffer. Without this, Windows would
            // not see the changes.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Returns the work area, in raw device pixels, of the monitor nearest to the window.
        /// Returns Rect.Empty if no monitor handle is obtained.
        /// </summary>
        public static Rect WorkAreaForScreenContainingWindow(Window window)
        {
            var interop = new WindowInteropHelper(window);
            var hMonitor = NativeMethods.MonitorFromWindow(interop.Handle,
                (int)NativeMethods.MonitorOptions.MONITOR_DEFAULTTONEAREST);

            if (hMonitor == IntPtr.Zero)
                return Rect.Empty;

            var monitorInfo = new NativeMethods.MONITORINFO();
            NativeMethods.GetMonitorInfo(hMonitor, monitorInfo);
            var rcWorkArea = monitorInfo.rcWork;
            return new Rect(rcWorkArea.left, rcWorkArea.top, rcWorkArea.right - rcWorkArea.left,
                            rcWorkArea.bottom - rcWorkArea.top);
        }

        public event RoutedEventHandler WindowFlashBegun
        {
            add => AddHandler(WindowFlashBegunEvent, value);
            remove => RemoveHandler(WindowFlashBegunEvent, value);
        }

        private void RaiseWindowFlashBegunEvent()
        {
            var newEventArgs = new RoutedEventArgs(WindowFlashBegunEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Unloads and disposes the driver if it supports those interfaces. It also ends the cursor
        /// subscription and removes the hook and flash handler that were added at construction and
        /// source initialization.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if(Driver is IViewStateAware viewAware)
                viewAware.Unload();

            (Driver as IDisposable)?.Dispose();
            _cursorToken?.Dispose();

            SourceInitialized -= OnSourceInitialized;
            WindowFlashBegun -= OnWindowFlashBegun;

            if (PresentationSource.FromVisual(this) is HwndSource hwndSource) hwndSource.RemoveHook(WndProc);
        }

        /// <summary>
        /// Lets a view-state-aware driver see this window, then refreshes the cursor every time
        /// OverridePromptChanged is published. The subscription token is disposed in OnUnloaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (Driver is IViewStateAware viewAware)
                viewAware.Load(this);

            _cursorToken = IoC.Current.Container.GetInstance<IEventAggregator>()
                                      .GetEvent<OverridePromptChanged>()
                                      .Subscribe(_ => UpdateCursor());
        }

        /// <summary>
        /// Behaviors are attached at initialization, and only when a persistence key was given.
        /// </summary>
        private void Window_OnInitialized(object sender, EventArgs e)
        {
            if (_persistenceKey == null)
                return;

            Interaction.GetBehaviors(this)
                       .Add(new PersistentWindowManager(_persistenceKey));
        }

        /// <summary>
        /// A new DataContext can bring a new driver whose CloseDialog must be hooked.
        /// </summary>
        private void GarsaliaWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetupWindowClosingEvent();
        }

        private void OnCanResizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ResizeMode == ResizeMode.CanResize || ResizeMode == ResizeMode.CanResizeWithGrip;
        }

        private void OnCanMinimizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ResizeMode != ResizeMode.NoResize;
        }

        /// <summary>
        /// The driver is told that the user cancelled before the close starts, so OnClosing still
        /// gives the driver a chance to veto the close.
        /// </summary>
        void OnCloseWindow(object target, ExecutedRoutedEventArgs e)
        {
            Driver?.OnUserCanceled();
            SystemCommands.CloseWindow(this);
        }

        void OnMaximizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }

        void OnMinimizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        void OnRestoreWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        public static readonly DependencyProperty HideCloseButtonProperty =
            DependencyProperty.Register("HideCloseButton", typeof(bool), typeof(GarsaliaWindow),
                                        new PropertyMetadata(false));

        /// <summary>
        /// Set this property to make the "close" button (the X on the top right of the window)
        /// invisible.
        /// </summary>
        public bool HideCloseButton
        {
            get => (bool)GetValue(HideCloseButtonProperty);
            set => SetValue(HideCloseButtonProperty, value);
        }

        /// <summary>
        /// Resets the graphics key state and publishes the converted key before shortcut handling
        /// runs. An Alt press seen as a system key is marked handled, so later handlers on the
        /// route skip it unless they accept handled events.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            GraphicsKeyStateManager.ResetKeyState();

            _aggregator.GetEvent<PreviewKeyDown>()
                       .Publish(KeyboardService.ConvertToKey(e.Key));

            if (e.SystemKey == System.Windows.Input.Key.LeftAlt || e.SystemKey == System.Windows.Input.Key.RightAlt)
            {
                e.Handled = true;
            }

            KeyboardService.HandleKeyEvent(e, isPreview: true, isKeyUp: false, WindowShortcuts);
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            GraphicsKeyStateManager.ResetKeyState();

            _aggregator.GetEvent<PreviewKeyUp>()
                       .Publish(KeyboardService.ConvertToKey(e.Key));

            KeyboardService.HandleKeyEvent(e, isPreview: true, isKeyUp: true, WindowShortcuts);
        }

        /// <summary>
        /// A key used by the window's shortcut stack is consumed here. Only unused keys reach
        /// forwarding.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (KeyboardService.HandleKeyEvent(e, isPreview: false, isKeyUp: false, WindowShortcuts))
                return;

            ForwardKeyEventIfApplicable(e, isKeyUp: false);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (KeyboardService.HandleKeyEvent(e, isPreview: false, isKeyUp: true, WindowShortcuts))
                return;

            ForwardKeyEventIfApplicable(e, isKeyUp: true);
        }

        /// <summary>
        /// Does nothing when ForwardHotkeys is false. With an owner, the same event args are raised
        /// on the owner so the owner's handlers and shortcuts see the key.
        /// </summary>
        private void ForwardKeyEventIfApplicable(KeyEventArgs e, bool isKeyUp)
        {
            if (ForwardHotkeys is false)
                return;

            if (Owner is not null)
            {
                Owner.RaiseEvent(e);
                return;
            }

            // If we have no owner, the event hasn't been through the visual tree.
            // Perform the standard handling without a window shortcut stack.
            KeyboardService.HandleKeyEvent(e, isPreview: false, isKeyUp, shortcutStack: null);
        }

        /// <summary>
        /// The close is cancelled only when a driver exists and its Closing returns false. With no
        /// driver the comparison is null == false, so closing goes ahead.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = Driver?.Closing() == false;
            base.OnClosing(e);
        }

        void SetupWindowClosingEvent()
        {
            if (Driver is not null)
            {
                // Close is queued on the dispatcher rather than called inside the driver's event,
                // so it runs after the raising code has returned.
                Driver.CloseDialog += (s, e) => Dispatcher.BeginInvoke(new Action(Close));
            }
        }

        /// <summary>
        /// Null whenever the DataContext does not implement IDriveDialog. Every use above checks
        /// for null.
        /// </summary>
        public virtual IDriveDialog Driver => DataContext as IDriveDialog;

        /// <summary>
        /// Queued on the window's dispatcher, so the Cursor is set on the thread that owns the
        /// window, whatever thread published the event.
        /// </summary>
        protected virtual void UpdateCursor()
        {
            Dispatcher.BeginInvoke(new Action(() =>
                                              {
                                                  Cursor = (Cursor)IoC.Current.Container.GetInstance<ICursorManager>()
                                                                       .GetCursor(SaCursors.Arrow);
                                              }));
        }
        /// <summary>
        /// Closing takes the place of disposal here. A second call after the window has closed does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (_isClosed)
            {
                return;
            }
            Close();
        }
        /// <summary>
        /// Gives focus back to the owner, if there is one, once this window has closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            _isClosed = true;
            Owner?.Focus();
        }
        #region Nested types

        /// <summary>
        /// Compared against the value returned by GetEdge. The values run from 0 (left) to 3
        /// (bottom).
        /// </summary>
        public enum ABEdge
        {
            ABE_LEFT = 0,
            ABE_TOP,
            ABE_RIGHT,
            ABE_BOTTOM,
        }

        /// <summary>
        /// Cast to int and passed as shell message codes. Numbering runs from 0, so ABM_GETSTATE is
        /// 4 and ABM_GETTASKBARPOS is 5.
        /// </summary>
        public enum ABMsg
        {
            ABM_NEW = 0,
            ABM_REMOVE,
            ABM_QUERYPOS,
            ABM_SETPOS,
            ABM_GETSTATE,
            ABM_GETTASKBARPOS,
            ABM_ACTIVATE,
            ABM_GETAUTOHIDEBAR,
            ABM_SETAUTOHIDEBAR,
            ABM_WINDOWPOSCHANGED,
            ABM_SETSTATE
        }
        #endregion
    }
}
