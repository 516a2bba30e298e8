/*
 * Holds one shared instance of application state that is read and changed while the program runs,
 * and exposes it through change-notifying properties. Most values are stored through the base
 * class's Get and Set. InComponentEdit and CanUserChangeSelectionMode keep their own fields and
 * raise the notification themselves, and InComponentEdit also publishes an aggregator event.
 * DisplayScaleFactor asks GDI for the screen's DPI on every read.
 */
using Newtonsoft.Json;
using GARSALIA.Logging;
using System;
using System.Drawing;
using UI.Settings.Base;

namespace UI.Settings
{
    #region Not Saved Runtime Settigs

    public class ApplicationRuntimeState : SettingsViewModelBase
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("RuntimeState");

        /// <summary>
        /// Runs once before the first use of Instance, so every caller shares this object and
        /// MouseOverFeatureText starts as an empty string rather than unset.
        /// </summary>
        static ApplicationRuntimeState()
        {
            Instance = new ApplicationRuntimeState();
            Instance.MouseOverFeatureText = "";
        }
        private bool _canUserChangeSelectionMode = true;
        /// <summary>
        /// The constructor is protected, so outside code goes through Instance, while subclasses
        /// can still construct the type.
        /// </summary>
        protected ApplicationRuntimeState()
        {
        }

        public static ApplicationRuntimeState Instance { get; }

        public string StartupFilePath { get; set; }

        public bool AbleToMesh { get { return Get<bool>(); } set { Set(value); } }

        private bool _inComponentEdit;
        public bool InComponentEdit
        {
            get
            {
                return _inComponentEdit;
            }
            set
            {
                // Returning early when the value is unchanged means the notification and the event
                // fire only on a real change.
                if (_inComponentEdit == value) return;
                _inComponentEdit = value;
                RaisePropertyChanged();
                // This is published after RaisePropertyChanged with a null payload, so subscribers
                // must read InComponentEdit to learn the new mode.
                Aggregator.GetEvent<ComponentModeToggled>().Publish(null);
            }
        }

        public bool CanUserChangeSelectionMode
        {
            get { return _canUserChangeSelectionMode; }
            set
            {
                if (_canUserChangeSelectionMode == value)
                    return;
                _canUserChangeSelectionMode = value;
                RaisePropertyChanged();
            }
        }


        public string MouseOverFeatureText { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Takes the desktop device context (a zero HWND) and reads its logical pixels per inch
        /// vertically, then divides by 96, the 100% baseline; 144 gives 1.5.
        /// </summary>
        private double getScalingFactor()
        {
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                IntPtr desktop = g.GetHdc();
                int LogicalScreenHeight;
                try
                {
                    LogicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.LOGPIXELSY);
                }
                finally
                {
                    // The HDC is released in finally, so it is returned even if GetDeviceCaps
                    // throws.
                    g.ReleaseHdc(desktop);
                }

                return (LogicalScreenHeight / 96.0d);
            }
        }

        private enum DeviceCap
        {
            LOGPIXELSY = 90
        }
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, int nIndex);



        /// <summary>
        /// The value is recomputed on every read, not cached; any exception is logged and 1.0 is
        /// returned instead.
        /// </summary>
        public double DisplayScaleFactor
        {
            get
            {
                double result = 0.0;
                try
                {
                    result = this.getScalingFactor();

                }
                catch
                {
                    logger.Error("unable to get display scale factor, will use 1.0");
                    result = 1.0d;
                }
                return result;
            }
        }


    }
    #endregion
}
