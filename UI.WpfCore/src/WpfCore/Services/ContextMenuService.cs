/*
 * Builds a WPF context menu from name/action pairs and shows it, so callers can await the moment
 * the menu closes. Building and opening both run through a static IDispatcher resolved once from
 * IoC. The first AddMenuItems call creates the single _menu instance, so AltProof must be set
 * before that call to have any effect. Show returns at once if no items were ever added; otherwise
 * it hooks temporary handlers, opens the menu, and waits on a background task for the Closed
 * handler to signal.
 */
using System;
using System.Composition;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using UI.Injection;
using UI.Interfaces.UI;

namespace UI.WpfCore.Services
{
    /// <summary>
    /// A context menu that takes the application's implicit ContextMenu style and ignores Alt key
    /// presses.
    /// </summary>
    public class AltProofContextMenu : ContextMenu
    {
        public AltProofContextMenu()
        {
            // Looks up the style explicitly; Style stays null when no resource keyed by the
            // ContextMenu type is found.
            Style = System.Windows.Application.Current.TryFindResource(typeof(ContextMenu)) as System.Windows.Style;
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Need to ignore Alt key stuff because of some external sensors such as orbital electronics spectraphot, HP System and others.
            // Without this, the first alt press will pop up the context menu, and the Alt'ed key press will never reach the sensor dialog.
            if (e.SystemKey != System.Windows.Input.Key.LeftAlt && e.SystemKey != System.Windows.Input.Key.RightAlt)
                base.OnKeyDown(e);
        }
    }

    [Export(typeof(IContextMenuService))]
    public class ContextMenuService : IContextMenuService
    {
        /// <summary>
        /// Shared across calls: items build up across AddMenuItems calls, and nothing in this class
        /// removes them.
        /// </summary>
        private ContextMenu _menu;
        private static readonly IDispatcher _dispatcher;

        static ContextMenuService()
        {
            _dispatcher = IoC.GetInstance<IDispatcher>();
        }

        public bool AltProof { get; set; } = false;
        public bool CaptureMouse { get; set; } = false;

        public async Task AddMenuItems(params (string Name, Action MenuAction)[] items)
        {
            await _dispatcher.BeginInvoke(() =>
            {
                if (_menu == null)
                    _menu = AltProof ? new AltProofContextMenu() : new ContextMenu();

                foreach (var item in items)
                {
                    var menuItem = new MenuItem() { Header = item.Name };
                    // Each click handler captures its own loop element, so each menu item runs its
                    // own action.
                    menuItem.Click += (s, e) => { item.MenuAction(); };
                    _menu.Items.Add(menuItem);
                    MenuItemsCount++;
                }
            });
        }

        public int MenuItemsCount { get; private set; } = 0;

        public async Task Show(Action<UI.Interfaces.UI.Key> previewKeyUp = null)
        {
            if (_menu == null)
                return;

            // Set by the Closed handler and waited on after the dispatcher call, so the task
            // finishes only when the menu has closed.
            var allDone = new ManualResetEventSlim(false);

            await _dispatcher.BeginInvoke(() =>
            {
                // Copied so the Closed handler releases mouse capture according to the value at
                // open time, even if CaptureMouse changes while the menu is open.
                var capture = CaptureMouse;
                System.Windows.RoutedEventHandler opened = (s, a) => { _menu.CaptureMouse(); };
                System.Windows.Input.KeyEventHandler keyUp = null;
                if (previewKeyUp != null)
                    keyUp = (s, a) => { previewKeyUp(KeyboardService.ConvertToKey(a.Key)); };
                System.Windows.RoutedEventHandler closed = null;
                // Declared before it is assigned so the handler can unsubscribe itself; removing
                // all three handlers on close stops repeated Show calls on the same menu from
                // stacking them.
                closed = (s, a) =>
                {
                    _menu.Opened -= opened;
                    _menu.Closed -= closed;
                    if (keyUp != null)
                        _menu.PreviewKeyUp -= keyUp;
                    if (capture)
                        _menu.ReleaseMouseCapture();
                    allDone.Set();
                };
                if (capture)
                    _menu.Opened += opened;
                _menu.Closed += closed;
                if (keyUp != null)
                    _menu.PreviewKeyUp += keyUp;

                _menu.IsOpen = true;
            });

            // The blocking wait runs on a thread-pool thread, which leaves the dispatcher thread
            // free to handle the menu and raise Closed.
            await Task.Run(() => { allDone.Wait(); });
        }
    }
}
