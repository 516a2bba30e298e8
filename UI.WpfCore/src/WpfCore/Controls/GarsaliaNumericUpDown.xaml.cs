/*
 * Code-behind for a spin control whose buttons step a value held in the DataContext. Button clicks
 * call OnIncreaseStep or OnDecreaseStep on the DataContext when it is an IIterativeValue. When it
 * is anything else, clicks and keys do nothing. Pressing Up on the increase button or Down on the
 * decrease button acts as a click. Pressing and releasing the left mouse on a RepeatButton runs
 * the value's OnDragStarted and OnDragEnded commands around the repeated clicks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UI.Interfaces.Data;

// ReSharper disable once CheckNamespace
namespace UI.WpfCore.Controls
{
    /// <summary>
    ///     Interaction logic for GarsaliaNumericUpDown.xaml
    /// </summary>
    public partial class GarsaliaNumericUpDown
    {
        /// <summary>
        ///     Are Buttons Tab Stops
        /// </summary>
        public static readonly DependencyProperty AreButtonsTabStopsProperty =
            DependencyProperty.Register(nameof(AreButtonsTabStops), typeof(bool), typeof(GarsaliaNumericUpDown),
                new PropertyMetadata(false));

        public GarsaliaNumericUpDown()
        {
            InitializeComponent();
        }

        /// <summary>
        ///     Gets/Sets if Buttons are Tabstops.
        /// </summary>
        public bool AreButtonsTabStops
        {
            get => (bool) GetValue(AreButtonsTabStopsProperty);
            set => SetValue(AreButtonsTabStopsProperty, value);
        }

        private void increase_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as IIterativeValue)?.OnIncreaseStep();
        }

        private void increase_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Key.Equals(Key.Up))
                return;

            // Marks the key as handled in the preview pass so the button's normal key handling
            // does not also run. Only Up reaches this point.
            e.Handled = true;
            increase_Click(sender, e);
        }

        private void decrease_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as IIterativeValue)?.OnDecreaseStep();
        }

        private void decrease_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Key.Equals(Key.Down))
                return;

            e.Handled = true;
            decrease_Click(sender, e);
        }

        private void button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reads the DataContext of the RepeatButton that raised the event rather than the
            // control's own. Any other sender, or a DataContext that is not an IIterativeValue,
            // skips the command.
            if (!(((sender as System.Windows.Controls.Primitives.RepeatButton)?.DataContext) is IIterativeValue
                iterativeValue))
                return;

            // Runs the command straight away with a null parameter. CanExecute is not checked
            // first.
            iterativeValue.OnDragStarted.Execute(null);
        }

        private void button_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!(((sender as System.Windows.Controls.Primitives.RepeatButton)?.DataContext) is IIterativeValue
                iterativeValue))
                return;

            iterativeValue.OnDragEnded.Execute(null);
        }
    }
}
