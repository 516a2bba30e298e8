/*
 * Shows how long ago the last measurement was taken, plus a tooltip listing the first and last
 * measurement times. A change to UpdateTimerInterval, LastMeasuredTime or FirstMeasurementTime
 * goes through one shared callback, which restarts a repeating System.Timers.Timer and rebuilds
 * MeasurementsTooltip. Each tick is handed to the IDispatcher from the IoC container, which then
 * sets MinutesElapsed to the time since LastMeasuredTime. The timer starts only once
 * UpdateTimerInterval is above zero.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using UI.BusinessLogic.Helpers;
using UI.Injection;
using UI.Localization;

namespace UI.WpfCore.Controls
{
    /// <summary>
    /// Interaction logic for LastCheckStopWatchControl.xaml
    /// </summary>
    public partial class LastCheckStopWatchControl : UserControl
    {
        // Ctor

        System.Timers.Timer timer = new System.Timers.Timer { AutoReset = true };

        public LastCheckStopWatchControl()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty ShowDropshadowProperty = DependencyProperty.Register(
            "ShowDropshadow",
            typeof(bool),
            typeof(LastCheckStopWatchControl),
            new PropertyMetadata(false));

        public bool ShowDropshadow
        {
            get => (bool)GetValue(ShowDropshadowProperty);
            set => SetValue(ShowDropshadowProperty, value);
        }

        /// <summary>
        /// The interval is in milliseconds, as System.Timers.Timer expects, and the default of 0
        /// keeps the timer from ever starting.
        /// </summary>
        public static readonly DependencyProperty UpdateTimerIntervalProperty = DependencyProperty.Register(
            "UpdateTimerInterval",
            typeof(double),
            typeof(LastCheckStopWatchControl),
            new PropertyMetadata(0d, new PropertyChangedCallback(LastMeasuredTimePropertyChanged)));

        public double UpdateTimerInterval
        {
            get => (double)GetValue(UpdateTimerIntervalProperty);
            set => SetValue(UpdateTimerIntervalProperty, value);
        }

        public static readonly DependencyProperty LastMeasuredTimeProperty = DependencyProperty.Register(
            "LastMeasuredTime",
            typeof(DateTime?),
            typeof(LastCheckStopWatchControl),
            new PropertyMetadata(null, new PropertyChangedCallback(LastMeasuredTimePropertyChanged)));

        public DateTime? LastMeasuredTime
        {
            get => (DateTime?)GetValue(LastMeasuredTimeProperty);
            set => SetValue(LastMeasuredTimeProperty, value);
        }

        public static readonly DependencyProperty FirstMeasurementTimeProperty = DependencyProperty.Register(
            "FirstMeasurementTime",
            typeof(DateTime?),
            typeof(LastCheckStopWatchControl),
            new PropertyMetadata(null, new PropertyChangedCallback(LastMeasuredTimePropertyChanged)));

        public DateTime? FirstMeasurementTime
        {
            get => (DateTime?)GetValue(FirstMeasurementTimeProperty);
            set => SetValue(FirstMeasurementTimeProperty, value);
        }

        /// <summary>
        /// Despite its name this holds the whole elapsed TimeSpan, or null while no last
        /// measurement is known.
        /// </summary>
        public static readonly DependencyProperty MinutesElapsedProperty = DependencyProperty.Register(
            "MinutesElapsed",
            typeof(TimeSpan?),
            typeof(LastCheckStopWatchControl),
            new PropertyMetadata(null));

        public TimeSpan? MinutesElapsed
        {
            get => (TimeSpan?)GetValue(MinutesElapsedProperty);
            set => SetValue(MinutesElapsedProperty, value);
        }

        public static readonly DependencyProperty MeasurementsTooltipProperty = DependencyProperty.Register(
            "MeasurementsTooltip",
            typeof(string),
            typeof(LastCheckStopWatchControl),
            new PropertyMetadata(null));

        public string MeasurementsTooltip
        {
            get => (string)GetValue(MeasurementsTooltipProperty);
            set => SetValue(MeasurementsTooltipProperty, value);
        }

        // Event Handlers
        private static void LastMeasuredTimePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var lastCheckStopWatchControl = dependencyObject as LastCheckStopWatchControl;

            // The cast above gives null for any other type, so this check throws before the calls
            // below can hit a null reference.
            if (dependencyObject is LastCheckStopWatchControl == false)
            {
                throw new InvalidOperationException("This should not happen.. Not attached to the right UserControl?");
            }

            // Runs for all three registered properties, so a change that only affects the tooltip,
            // such as FirstMeasurementTime, still restarts the timer.
            lastCheckStopWatchControl.SetUpTimer();
            lastCheckStopWatchControl.SetupTooltip();
        }

        private void SetupTooltip()
        {
            var strFirst = string.Format(Strings.First_Measurement___0_,
                UI.BusinessLogic.StringConverterHelper.GetMeasurementTime(FirstMeasurementTime));

            var strLast = string.Format(Strings.Last_Measurement___0_,
                UI.BusinessLogic.StringConverterHelper.GetMeasurementTime(LastMeasuredTime));

            // Each part is a localized label filled with its converted time, and the two are
            // stacked as separate lines.
            MeasurementsTooltip = strFirst + Environment.NewLine + strLast;
        }

        /// <summary>
        /// Setuptimers resets the timer and restarts it.
        /// Creates a new timer the first time it is invoked.
        /// </summary>
        public void SetUpTimer()
        {
            // The single timer field doubles as the lock object, and it is reused on every call
            // rather than replaced.
            lock (timer)
            {
                // With an interval of zero or below nothing happens here, and a timer started
                // earlier keeps running with its old interval.
                if (UpdateTimerInterval > 0)
                {
                    // Stopping before the interval is changed makes the countdown restart from the
                    // new value.
                    timer.Stop();

                    timer.AutoReset = true;

                    timer.Interval = UpdateTimerInterval;

                    // Removing before adding keeps exactly one Timer_Tick subscription, however
                    // often this method runs.
                    timer.Elapsed -= Timer_Tick;
                    timer.Elapsed += Timer_Tick;

                    // Updates the display at once instead of waiting a full interval for the first
                    // tick.
                    SetMinutesElapsed();

                    timer.Start();
                }
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Elapsed is raised on a thread-pool thread, while MinutesElapsed is a dependency
            // property of this UI control, so the update goes through the dispatcher's BeginInvoke
            // rather than running here.
            IoC.Current.Container.GetInstance<IDispatcher>().BeginInvoke(() => SetMinutesElapsed());
        }

        private void SetMinutesElapsed()
        {
            if (!LastMeasuredTime.HasValue)
            {
                MinutesElapsed = null;
                return;
            }

            // A last measurement at 10:00 and a local time of 10:07:30 give 00:07:30; the value is
            // worked out fresh on each tick, not added up.
            var now = DateTime.Now;
            MinutesElapsed = now.Subtract(LastMeasuredTime.Value);
        }
    }
}
