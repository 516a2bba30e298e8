/*
 * Starts or stops five storyboards, kept as resources under the keys a to e, whenever
 * AnimationIsRunning changes. The callback casts the sender and passes the new bool to
 * ToggleAnimation, which begins all five on true and stops all five on false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace UI.WpfCore.Controls
{
    /// <summary>
    /// Interaction logic for MetroAnimation.xaml.
    /// </summary>
    public partial class MetroAnimation : UserControl
    {
        // Ctor
        public MetroAnimation()
        {
            InitializeComponent();
        }

        // Event Handlers
        private static void OnIsAnimationRunningChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            ToggleAnimation(dependencyObject as MetroAnimation, (bool)dependencyPropertyChangedEventArgs.NewValue);
        }

        private static void ToggleAnimation(MetroAnimation element, bool on)
        {
            // A sender of any other type casts to null and is ignored.
            if (element != null)
            {
                // FindResource searches up the element tree and throws if a key is missing, so all
                // five keys must resolve from this control.
                if (on)
                {
                    (element.FindResource("a") as Storyboard).Begin();
                    (element.FindResource("b") as Storyboard).Begin();
                    (element.FindResource("c") as Storyboard).Begin();
                    (element.FindResource("d") as Storyboard).Begin();
                    (element.FindResource("e") as Storyboard).Begin();
                }
                else
                {
                    (element.FindResource("a") as Storyboard).Stop();
                    (element.FindResource("b") as Storyboard).Stop();
                    (element.FindResource("c") as Storyboard).Stop();
                    (element.FindResource("d") as Storyboard).Stop();
                    (element.FindResource("e") as Storyboard).Stop();
                }
            }
        }
        /// <summary>
        /// The default is false, and the callback fires only on a real change, so the storyboards
        /// stay idle until the property is first set to true.
        /// </summary>
        public static readonly DependencyProperty AnimationIsRunningProperty = DependencyProperty.Register(
            "AnimationIsRunning",
            typeof(bool),
            typeof(MetroAnimation),
            new PropertyMetadata(false, new PropertyChangedCallback(OnIsAnimationRunningChanged)));

        public bool AnimationIsRunning
        {
            get
            {
                return (bool)GetValue(AnimationIsRunningProperty);
            }
            set
            {
                SetValue(AnimationIsRunningProperty, value);
            }
        }
    }
}
