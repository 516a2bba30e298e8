/*
 * Holds the settable data behind one toast: text, severity, icon and color names, sizes, duration
 * and an ID. Both constructors leave the initializer defaults in place; the three-argument one
 * adds only title, message and severity, which defaults to a notification.
 */
using System;
using System.Threading;
using System.Timers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;

namespace UI.BusinessLogic.ViewModels.Toasts
{
    /// <summary>
    /// Base toast data with defaults; subclasses set only what differs. StartTimer, StopTimer, Done
    /// and ShouldRefresh are left for the toast host to fill and read.
    /// </summary>
    public class ShowToastPayload : GarsaliaLightVmBase, IToast
    {
        public ShowToastPayload() : base()
        {
        }

        public ShowToastPayload(string title, string message, ToastSeverity severity = ToastSeverity.Notification) : base()
        {
            ToastTitle = title;
            ToastMessage = message;
            Severity = severity;
        }

        public ToastSeverity Severity { get; set; }

        public string ToastColor { get; set; } = "PrimaryForegroundBrush";
        public string ToastMessage { get; set; }
        public string ToastTitle { get; set; }
        /// <summary>
        /// Any object can serve as the ID; the subclasses use the alignment, the fit results or the
        /// instrument, so repeat toasts from one source share it.
        /// </summary>
        public object ToastID { get; set; }
        public string ToastIcon { get; set; }
        /// <summary>
        /// Subclasses may set NaN here in place of this fixed height.
        /// </summary>
        public double ToastHeight { get; set; } = 34;
        public double ToastFontSize { get; set; } = 12;
        public double ToastIconHeight { get; set; } = 22;
        public TimeSpan ToastDuration { get; set; } = TimeSpan.FromSeconds(4);
        public System.Timers.Timer StartTimer { get; set; }
        public System.Timers.Timer StopTimer { get; set; }
        public bool Done { get; set; }
        public bool ShouldRefresh { get; set; }
        public ToastLocation Location { get; set; }
    }
}
