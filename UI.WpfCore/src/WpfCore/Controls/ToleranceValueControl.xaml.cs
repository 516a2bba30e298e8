/*
 * Shows a single tolerance string built from a high and a low tolerance value, the UseHigh and
 * UseLow flags, and AllowLowTolerance. Assigning a tolerance object binds a private text property
 * to that object's BindableText. Edits to the object therefore raise that property's change
 * callback, and every change rebuilds the ToleranceString text through Update.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using UI.BusinessLogic;
using UI.BusinessLogic.Helpers;
using UI.Interfaces;
using IDoubleDisplayValue = UI.Interfaces.IDoubleBasedValue<double, double?>;

namespace UI.WpfCore.Controls
{
    public partial class ToleranceValueControl : UserControl
    {
        public ToleranceValueControl()
        {
            InitializeComponent();
        }

        public IDoubleDisplayValue HighTolerance
        {
            get => (IDoubleDisplayValue)GetValue(HighToleranceProperty);
            set => SetValue(HighToleranceProperty, value);
        }

        public IDoubleDisplayValue LowTolerance
        {
            get => (IDoubleDisplayValue)GetValue(LowToleranceProperty);
            set => SetValue(LowToleranceProperty, value);
        }

        /// <summary>
        /// These two text properties exist only to get change notification from the tolerance
        /// objects. Update reads BindableText from the objects directly, not from these values.
        /// </summary>
        public string HighToleranceBindableText
        {
            get => (string)GetValue(HighToleranceBindableTextProperty);
            set => SetValue(HighToleranceBindableTextProperty, value);
        }

        public string LowToleranceBindableText
        {
            get => (string)GetValue(LowToleranceBindableTextProperty);
            set => SetValue(LowToleranceBindableTextProperty, value);
        }

        public bool UseHigh
        {
            get => (bool)GetValue(UseHighProperty);
            set => SetValue(UseHighProperty, value);
        }

        public bool UseLow
        {
            get => (bool)GetValue(UseLowProperty);
            set => SetValue(UseLowProperty, value);
        }

        /// <summary>
        /// Defaults to true, while UseHigh and UseLow default to false.
        /// </summary>
        public bool AllowLowTolerance
        {
            get => (bool)GetValue(AllowLowToleranceProperty);
            set => SetValue(AllowLowToleranceProperty, value);
        }

        /// <summary>
        /// Each new tolerance object rebinds the matching text property to that object, so
        /// notifications follow the object currently assigned.
        /// </summary>
        public static readonly DependencyProperty HighToleranceProperty
          = DependencyProperty.Register(nameof(HighTolerance), typeof(IDoubleDisplayValue), typeof(ToleranceValueControl),
            new PropertyMetadata(null, delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                UpdateAndObserveChanges(d, e, HighToleranceBindableTextProperty);
            }));

        public static readonly DependencyProperty LowToleranceProperty
          = DependencyProperty.Register(nameof(LowTolerance), typeof(IDoubleDisplayValue), typeof(ToleranceValueControl),
            new PropertyMetadata(null, delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                UpdateAndObserveChanges(d, e, LowToleranceBindableTextProperty);
            }));

        /// <summary>
        /// Both text properties are registered privately, so the public CLR wrappers are their only
        /// outside access.
        /// </summary>
        private static readonly DependencyProperty HighToleranceBindableTextProperty
          = DependencyProperty.Register(nameof(HighToleranceBindableText), typeof(string), typeof(ToleranceValueControl),
            new PropertyMetadata(null, Update));

        private static readonly DependencyProperty LowToleranceBindableTextProperty
          = DependencyProperty.Register(nameof(LowToleranceBindableText), typeof(string), typeof(ToleranceValueControl),
            new PropertyMetadata(null, Update));

        public static readonly DependencyProperty UseHighProperty
          = DependencyProperty.Register(nameof(UseHigh), typeof(bool), typeof(ToleranceValueControl),
            new PropertyMetadata(false, Update));

        public static readonly DependencyProperty UseLowProperty
          = DependencyProperty.Register(nameof(UseLow), typeof(bool), typeof(ToleranceValueControl),
            new PropertyMetadata(false, Update));

        public static readonly DependencyProperty AllowLowToleranceProperty
          = DependencyProperty.Register(nameof(AllowLowTolerance), typeof(bool), typeof(ToleranceValueControl),
            new PropertyMetadata(true, Update));

        /// <summary>
        /// Every callback lands here and recomputes from the current state of all five inputs, so
        /// the order in which properties are set does not matter.
        /// </summary>
        private static void Update(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var toleranceValueControl = (ToleranceValueControl)depObj;

            bool useHigh = toleranceValueControl.UseHigh;
            var highTolerance = toleranceValueControl.HighTolerance;
            bool useLow = toleranceValueControl.UseLow;
            var lowTolerance = toleranceValueControl.LowTolerance;

            // No text is produced until both tolerances are set. Setting one back to null leaves
            // the last computed text in place.
            if (highTolerance == null || lowTolerance == null)
            {
                return;
            }

            // ToleranceString is the text element declared in the control's XAML. The text and
            // BuildingValue of both tolerances go to ToleranceHelper.GetToleranceString.
            toleranceValueControl
                .ToleranceString
                .Text = ToleranceHelper.GetToleranceString(useHigh, useLow, highTolerance.BindableText,
                                                           lowTolerance.BindableText, highTolerance.BuildingValue,
                                                           lowTolerance.BuildingValue,
                                                           toleranceValueControl.AllowLowTolerance, false);
        }

        /// <summary>
        /// SetBinding replaces any earlier binding on the property. If the new object's text
        /// differs, this already triggers Update through the text property's callback.
        /// </summary>
        private static void UpdateAndObserveChanges(DependencyObject depObj, DependencyPropertyChangedEventArgs e,
            DependencyProperty depProp)
        {
            ((ToleranceValueControl)depObj).SetBinding(
                depProp, new Binding
                {
                    Source = e.NewValue,
                    Path   = new PropertyPath("BindableText")
                });
            // The explicit Update covers the case where the bound text is unchanged. In that case
            // the text property's own callback does not fire.
            Update(depObj, e);
        }
    }
}
