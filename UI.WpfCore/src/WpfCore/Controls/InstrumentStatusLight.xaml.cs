/*
 * Shows instrument status as a lamp by recoloring three named gradient stops, Color1, Color2 and
 * Color3, whenever the InstrumentStatus dependency property changes. ChangeStatus first removes
 * any running animation and then assigns a fixed three-color palette for the new state. The
 * Measuring state instead starts looping color animations through AnimateToMeasuring. It also sets
 * usingAnimation, which tells the next change to stop those animations.
 */
using UI.Interfaces.InstrumentInterfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace UI.WpfCore.Controls
{
    /// <summary>
    /// Interaction logic for InstrumentStatusLight.xaml
    /// </summary>
    public partial class InstrumentStatusLight : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML and assigns the named gradient stops Color1 to Color3
        /// that ChangeStatus recolors.
        /// </summary>
        public InstrumentStatusLight()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The callback fires only when the value changes, so a control left at
        /// default(InstrumentState) never runs ChangeStatus and keeps the stops' initial colors.
        /// </summary>
        public static readonly DependencyProperty InstrumentStatusProperty =
            DependencyProperty.Register("InstrumentStatus", typeof(InstrumentState), typeof(InstrumentStatusLight), new PropertyMetadata(default(InstrumentState), new PropertyChangedCallback(ChangeStatus)));

        public InstrumentState InstrumentStatus
        {
            get { return (InstrumentState)GetValue(InstrumentStatusProperty); }
            set { SetValue(InstrumentStatusProperty, value); }
        }

        /// <summary>
        /// True while the Measuring animations run; ChangeStatus reads it to know they must be
        /// removed before new colors are set.
        /// </summary>
        bool usingAnimation = false;

        /// <summary>
        /// Hold the running Measuring animations; ChangeStatus sets them back to null once it
        /// removes them.
        /// </summary>
        ColorAnimation animation1;
        ColorAnimation animation2;
        ColorAnimation animation3;

        private static void ChangeStatus(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            InstrumentStatusLight control = sender as InstrumentStatusLight;

            InstrumentState status = control.InstrumentStatus;

            // An active animation overrides the local Color value, so each one is removed with a
            // null BeginAnimation before a palette is assigned below, or the new colors would not
            // show.
            if (control.usingAnimation)
            {
                control.Color1.BeginAnimation(GradientStop.ColorProperty, null);
                control.animation1 = null;

                control.Color2.BeginAnimation(GradientStop.ColorProperty, null);
                control.animation2 = null;

                control.Color3.BeginAnimation(GradientStop.ColorProperty, null);
                control.animation3 = null;

                control.usingAnimation = false;
            }

            // Each case sets all three stops, so no color from the previous state remains; for
            // example, Locked after Measuring gives (209,255,45), (250,250,36) and (125,125,18).
            switch (status)
            {
                // Error uses the same red palette as Disconnected.
                case InstrumentState.Error:
                    control.Color1.Color = Color.FromRgb(225, 126, 45);
                    control.Color2.Color = Color.FromRgb(250, 36, 36);
                    control.Color3.Color = Color.FromRgb(125, 18, 18);
                    break;

                // TrackCriteriaNotFound falls through to share the NotConnected palette.
                case InstrumentState.TrackCriteriaNotFound:
                case InstrumentState.NotConnected:
                    control.Color1.Color = Color.FromRgb(86, 113, 127);
                    control.Color2.Color = Color.FromRgb(60, 121, 121);
                    control.Color3.Color = Color.FromRgb(30, 60, 60);
                    break;

                case InstrumentState.Disconnected:
                    control.Color1.Color = Color.FromRgb(225, 126, 45);
                    control.Color2.Color = Color.FromRgb(250, 36, 36);
                    control.Color3.Color = Color.FromRgb(125, 18, 18);
                    break;

                case InstrumentState.Locking:
                    control.Color1.Color = Color.FromRgb(255, 230, 45);
                    control.Color2.Color = Color.FromRgb(250, 143, 36);
                    control.Color3.Color = Color.FromRgb(125, 71, 18);
                    break;

                case InstrumentState.Locked:
                    control.Color1.Color = Color.FromRgb(209, 255, 45);
                    control.Color2.Color = Color.FromRgb(250, 250, 36);
                    control.Color3.Color = Color.FromRgb(125, 125, 18);
                    break;

                case InstrumentState.Measuring:
                    control.AnimateToMeasuring();
                    break;

                case InstrumentState.Normal:
                    control.Color1.Color = Color.FromRgb(84, 178, 120);
                    control.Color2.Color = Color.FromRgb(54, 122, 54);
                    control.Color3.Color = Color.FromRgb(27, 61, 27);
                    break;

                // Any other state value makes all three stops transparent.
                default:
                    control.Color1.Color = System.Windows.Media.Colors.Transparent;
                    control.Color2.Color = System.Windows.Media.Colors.Transparent;
                    control.Color3.Color = System.Windows.Media.Colors.Transparent;
                    break;
            }
        }


        /// <summary>
        /// Each ColorAnimation has no From value, so it starts at the stop's current color and
        /// reaches its target in 250 ms. It then reverses and repeats forever, giving a full pulse
        /// every 500 ms.
        /// </summary>
        private void AnimateToMeasuring()
        {            
            var color1 = Color.FromRgb(45, 225, 125);
            var color2 = Color.FromRgb(36, 220, 36);            
            var color3 = Color.FromRgb(18, 125, 18);


            animation1 = new ColorAnimation(color1, new TimeSpan(0, 0, 0, 0, 250));
            animation1.AutoReverse = true;
            animation1.RepeatBehavior = RepeatBehavior.Forever;

            animation2 = new ColorAnimation(color2, new TimeSpan(0, 0, 0, 0, 250));
            animation2.AutoReverse = true;
            animation2.RepeatBehavior = RepeatBehavior.Forever;

            animation3 = new ColorAnimation(color3, new TimeSpan(0, 0, 0, 0, 250));
            animation3.AutoReverse = true;
            animation3.RepeatBehavior = RepeatBehavior.Forever;


            // Set before the animations start, so the next status change removes them.
            usingAnimation = true;

            Color1.BeginAnimation(GradientStop.ColorProperty, animation1);
            Color2.BeginAnimation(GradientStop.ColorProperty, animation2);
            Color3.BeginAnimation(GradientStop.ColorProperty, animation3);
        }
    }
}
