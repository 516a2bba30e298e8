/*
 * A validating text box that shows a watermark instead of its content when it is unfocused and its
 * text is empty, whitespace or DisplayTypeBase.NullText. The content shows while the box has
 * focus. The load, focus and text-change handlers share the two template parts found on Loaded,
 * and each skips its visibility work until both exist. Enter commits the binding and leaves the
 * box. Shift+Enter or Ctrl+Enter inserts a line break when wrapping is on. Escape reloads the
 * bound value and leaves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using UI.WpfCore.Services;

namespace UI.WpfCore.Controls
{
    /// <summary> Interaction logic for GarsaliaTextBox.xaml </summary>
    public partial class GarsaliaTextBox : TextBoxWithValidation
    {
        /// <summary>
        /// Both fields stay null until OnLoaded finds the template parts, and every visibility
        /// change checks them first.
        /// </summary>
        private ScrollViewer _content;
        private TextBlock    _watermarkTextBlock;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("GarsaliaTextBox.xaml");

        /// <summary>
        /// Set to true on keyboard focus and false on loss, so bindings can follow the focus state.
        /// </summary>
        public static readonly DependencyProperty HasFocusProperty = DependencyProperty.Register(
            "HasFocus", typeof(bool), typeof(GarsaliaTextBox), new PropertyMetadata(default(bool)));

        public GarsaliaTextBox()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // The lookups wait for Loaded because the template has been applied by then. A part
            // that is missing or of the wrong type comes back as null through the as cast.
            _content = Template.FindName("PART_ContentHost", this) as ScrollViewer;
            _watermarkTextBlock = Template.FindName("PART_Watermark", this) as TextBlock;

            // Ideally this wouldn't even happen, but the point has been reached in development where treating this as a non-exceptional
            // case is much more valuable than removing it.
            if (_content == null || _watermarkTextBlock == null)
            {
                return;
            }

            // Uses the same emptiness rule as SwapVisibility: text equal to
            // DisplayTypeBase.NullText counts as empty along with null and whitespace.
            if (Text == DisplayTypeBase.NullText || string.IsNullOrWhiteSpace(Text))
            {
                _watermarkTextBlock.Visibility = Visibility.Visible;
                _content.Visibility = Visibility.Hidden;
            }
            else
            {
                _content.Visibility = Visibility.Visible;
                _watermarkTextBlock.Visibility = Visibility.Hidden;
            }
        }

        public bool HasFocus
        {
            get => (bool)GetValue(HasFocusProperty);
            set => SetValue(HasFocusProperty, value);
        }

        public static readonly DependencyProperty WatermarkContentProperty = DependencyProperty.Register(
            "WatermarkContent", typeof(string), typeof(GarsaliaTextBox), new PropertyMetadata(default(string)));

        public string WatermarkContent
        {
            get => (string)GetValue(WatermarkContentProperty);
            set => SetValue(WatermarkContentProperty, value);
        }

        /// <summary>
        /// A click into an unfocused box only takes focus and is marked handled. OnGotKeyboardFocus
        /// then selects all the text. Once focus is already inside, the event is left unhandled.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (IsKeyboardFocusWithin)
            {
                return;
            }

            Focus();
            e.Handled = true;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            logger.Debug("GarsaliaTextBox got keyboard focus");

            base.OnGotKeyboardFocus(e);
            // The content must be made visible on focus because the watermark may be covering it,
            // whatever the text is.
            SetValue(HasFocusProperty, true);
            if (_content != null && _watermarkTextBlock != null)
            {
                _content.Visibility = Visibility.Visible;
                _watermarkTextBlock.Visibility = Visibility.Hidden;
            }
            // Selecting everything on entry lets typing replace the whole value.
            SelectAll();
        }

        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnPreviewLostKeyboardFocus(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            logger.Debug("GarsaliaTextBox lost keyboard focus");

            base.OnLostKeyboardFocus(e);
            SetValue(HasFocusProperty, false);
            // When focus leaves, the watermark comes back if the text is now empty.
            SwapVisibility();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // While focused, the content stays visible even when cleared, so the watermark cannot
            // appear under the caret. Changes made while unfocused, for example from a binding,
            // refresh the watermark at once.
            if (!IsKeyboardFocused)
            {
                SwapVisibility();
            }
        }

        private void SwapVisibility()
        {
            if (_watermarkTextBlock == null || _content == null)
            {
                return;
            }

            if (Text == DisplayTypeBase.NullText || string.IsNullOrWhiteSpace(Text))
            {
                _watermarkTextBlock.Visibility = Visibility.Visible;
                _content.Visibility = Visibility.Hidden;
            }
            else
            {
                _content.Visibility = Visibility.Visible;
                _watermarkTextBlock.Visibility = Visibility.Hidden;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    e.Handled = true;

                    // With Shift or Ctrl held and wrapping on, a line break is inserted and
                    // nothing is committed. With NoWrap the key falls through to the normal commit
                    // below.
                    if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift
                        || (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        if (TextWrapping != TextWrapping.NoWrap)
                        {
                            int oldCaretIndex = CaretIndex;
                            Text = Text.Insert(CaretIndex, Environment.NewLine);
                            CaretIndex = oldCaretIndex + 1;
                            return;
                        }
                    }

                    // Pushes the typed text to the bound source at once instead of waiting for the
                    // binding's own update trigger. The null-conditional skips this when Text has
                    // no binding.
                    GetBindingExpression(TextProperty)?.UpdateSource();

                    if (IsContentInvalid)
                    {
                        // this won't update the BuildingValue so it'll just get overwritten the
                        // next time we move to another edit
                        SelectAll();
                    }
                    else
                    {
                        // A valid commit leaves the box. After an invalid one, focus stays and the
                        // text is reselected for correction.
                        MoveFocusToNextEligibleAncestor();
                    }
                    break;
                case Key.Escape:
                    // Escape is consumed only when the content is invalid. Otherwise it keeps
                    // routing to outer handlers after the value is reset.
                    if (IsContentInvalid)
                    {
                        e.Handled = true;
                    }
                    // UpdateTarget reloads Text from the source, throwing away the edit before
                    // focus moves.
                    GetBindingExpression(TextProperty)?.UpdateTarget();
                    MoveFocusToNextEligibleAncestor();
                    break;
            }
        }

        // The focusable test is to ensure we don't head into the middle of something like a
        // scrollviewer, and focus the scrollviewer, disabling scroll events on the containing
        // item. Doesn't use UiHelper#TryMoveFocusFromElementToParent since FocusManager won't
        // preserve focus once out of the scope.
        private void MoveFocusToNextEligibleAncestor()
        {
            // Climbs visual ancestors until one is Focusable, or until none are left, which yields
            // null.
            var focusableAncestor = UiHelper.FindVisualAncestorOfType<UIElement>(this);
            while (focusableAncestor?.Focusable == false)
            {
                focusableAncestor = UiHelper.FindVisualAncestorOfType<UIElement>(focusableAncestor);
            }

            // The scope is read from this box before ClearFocus. Its focused element is then set
            // to the ancestor, or to the main window when no focusable ancestor was found.
            var scopeToClear = FocusManager.GetFocusScope(this);
            Keyboard.ClearFocus();
            FocusManager.SetFocusedElement(scopeToClear, focusableAncestor ?? Application.Current.MainWindow);
        }
    }
}
