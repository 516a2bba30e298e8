/*
 * Restores a window's placement from a named settings entry when attached and writes it back when
 * the window closes. On attach, an existing entry sets manual startup location, window state,
 * position and size, then EnsureWindowIsOnscreen; a new entry leaves the window's own defaults. On
 * Closed, the window's Top, Left, Width, Height and maximized state are copied into the same
 * settings object and the profile is saved.
 */
using System;
using System.Windows;

using UI.Settings;
using UI.Settings.Base;

using System.Windows.Interactivity;


namespace UI.WpfCore.Behaviors
{
    /// <summary>
    /// Behavior that preserves window size and position between sessions.
    /// </summary>
    public class PersistentWindowManager : Behavior<Window>
    {
        /// <summary>
        /// Key of the settings entry for this window; windows sharing a key share one stored
        /// placement.
        /// </summary>
        private readonly string _settingsKeyName;
        private  WindowSettings _persistingWindow;
      
        public PersistentWindowManager(string settingsKeyName)
        {
            _settingsKeyName = settingsKeyName;
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            SetupPersistentWindow(_settingsKeyName);
            AssociatedObject.Closed += SaveSettings;
        }

        private void SaveSettings(object sender, EventArgs e)
        {
            if (_persistingWindow == null)
                return;

            _persistingWindow.Top = AssociatedObject.Top;
            _persistingWindow.Left = AssociatedObject.Left;
            _persistingWindow.Width = AssociatedObject.Width;
            _persistingWindow.Height = AssociatedObject.Height;
            // Only a maximized state is recorded; minimized and normal both store false.
            _persistingWindow.IsMaximized = AssociatedObject.WindowState == WindowState.Maximized;

            OverwriteSettingsProfile<WindowsSettings>.Save();
        }

        private void SetupPersistentWindow(string settingsKeyName)
        {
            // isNewWindow is true when no entry existed under the key, so nothing is restored this
            // time.
            _persistingWindow = OverwriteSettingsProfile<WindowsSettings>.Instance.GetOrCreateSettings(settingsKeyName, out bool isNewWindow);
            
            // If the window already exists in the settings, restore its placement.
            if (_persistingWindow != null && !isNewWindow)
            {
                // Manual startup is needed for the Top and Left set below to take effect.
                AssociatedObject.WindowStartupLocation = WindowStartupLocation.Manual;

                if (_persistingWindow.IsMaximized == true)
                {
                    AssociatedObject.WindowState = WindowState.Maximized;
                }
                else
                {
                    AssociatedObject.WindowState = WindowState.Normal;
                }

                // Missing values fall back to the top-left corner at 0,0 and the full primary
                // screen size.
                AssociatedObject.Top = _persistingWindow.Top ?? 0;
                AssociatedObject.Left = _persistingWindow.Left ?? 0;
                AssociatedObject.Height = _persistingWindow.Height ?? SystemParameters.FullPrimaryScreenHeight;
                AssociatedObject.Width = _persistingWindow.Width ?? SystemParameters.FullPrimaryScreenWidth;

                AssociatedObject.EnsureWindowIsOnscreen();
            }
        }
    }
}
