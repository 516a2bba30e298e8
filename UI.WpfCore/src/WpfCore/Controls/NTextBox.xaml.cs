using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UI.WpfCore.Services;

namespace UI.WpfCore.Controls
{
    /// <summary>
    /// Interaction logic for NTextBox.xaml
    /// </summary>
    public partial class NTextBox : TextBoxWithValidation
    {
        /// <summary>
        /// HasFocus DependencyProperty
        /// </summary>
        public static readonly DependencyProperty HasFocusProperty = DependencyProperty.Register(
            "HasFocus",
            typeof(bool),
            typeof(NTextBox),
            new PropertyMetadata(false));

        /// <summary>
        /// WatermarkContent DependencyProperty
        /// </summary>
        public static readonly DependencyProperty WatermarkContentProperty = DependencyProperty.Register(
            "WatermarkContent",
            typeof(string),
            typeof(NTextBox),
            new PropertyMetadata(null));

        /// <summary>
        /// Template parts are looked up on Loaded; while either is null the watermark is never
        /// toggled.
        /// </summary>
        private ScrollViewer _content;
        private TextBlock _watermarkTextBlock;

        /// <summary>
        /// Initializes a new instance of the <see cref="NTextBox" /> class.
        /// </summary>
        public NTextBox()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _content = Template.FindName("PART_ContentHost", this) as ScrollViewer;
            _watermarkTextBlock = Template.FindName("PART_Watermark", this) as TextBlock;

            if (_content == null || _watermarkTextBlock == null)
            {
                return;
            }

            // NullText and blank text both count as empty, so the watermark replaces the content
            // host.
            if (Text == GARSALIA.Data.Metrology.DisplayTypeBase.NullText || string.IsNullOrWhiteSpace(Text))
            {
                _watermarkTextBlock.Visibility = Visibility.Visible;
                _content.Visibility = Visibility.Collapsed;
            }
            else
            {
                _content.Visibility = Visibility.Visible;
                _watermarkTextBlock.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:Drop" /> event.
        /// </summary>
        /// <param name="e">The <see cref="DragEventArgs" /> instance containing the event data.</param>
        protected override void OnDrop(DragEventArgs e)
        {
            // WPF/.net default behavior on text boxes (when set by binding)
            // is to let drag and drop override the set binding of the text ie: you dropped text.
            // this will then fire the set on the text box text.
            // Therefore, we implement this override so that it handles it, fires the textbox value,
            // and that the binding throws an error because it does not matchup with the text.
            // by doing this we block that behavior from occurring.
            if (e.Data.GetDataPresent(DataFormats.Text))
            {
                // Pushes the dropped text straight to the source, so it passes through the binding
                // instead of replacing it.
                Text = e.Data.GetData(DataFormats.Text).ToString();
                GetBindingExpression(TextProperty)?.UpdateSource();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether has focus.
        /// </summary>
        /// <value>
        ///   <c>true</c> if has focus; otherwise, <c>false</c>.
        /// </value>
        public bool HasFocus
        {
            get => (bool) GetValue(HasFocusProperty);
            set => SetValue(HasFocusProperty, value);
        }

        /// <summary>
        /// Gets or sets the content of the watermark.
        /// </summary>
        /// <value>
        /// The content of the watermark.
        /// </value>
        public string WatermarkContent
        {
            get => (string) GetValue(WatermarkContentProperty);
            set => SetValue(WatermarkContentProperty, value);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Input.Mouse.PreviewMouseLeftButtonDown" /> routed event (when the mouse down happens)
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A first click only focuses and selects all; clicks while focused place the caret as
            // usual.
            if (IsKeyboardFocusWithin)
            {
                return;
            }

            Focus();
            e.Handled = true;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.UIElement.GotKeyboardFocus" /> event.
        /// </summary>
        /// <param name="e">The <see cref="KeyboardFocusChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Before the watermark is hidden, HasFocus is pushed to its source and the text is
            // refreshed from the source, so editing starts from the bound value.
            base.OnGotKeyboardFocus(e);

            SetValue(HasFocusProperty, true);
            GetBindingExpression(HasFocusProperty)?.UpdateSource();
            GetBindingExpression(TextProperty)?.UpdateTarget();

            if (_content != null && _watermarkTextBlock != null)
            {
                _content.Visibility = Visibility.Visible;
                _watermarkTextBlock.Visibility = Visibility.Collapsed;
            }

            SelectAll();
        }

        /// <summary>
        /// Base class implementation invokes the PreviewLostKeyboardFocus event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Commits the text before focus leaves; read-only boxes never write back.
            base.OnPreviewLostKeyboardFocus(e);
            if (!IsReadOnly)
                GetBindingExpression(TextProperty)?.UpdateSource();

            if (!IsContentInvalid)
                return;

            // re-select on invalid content
            SelectAll();
            // Handling the preview cancels the focus change, so focus stays on invalid content
            // until it is corrected.
            e.Handled = true;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.UIElement.LostKeyboardFocus" /> event.
        /// </summary>
        /// <param name="e">The <see cref="KeyboardFocusChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Update the HasFocus field of the NTextBox
            SetValue(HasFocusProperty, false);

            // Shows the watermark again when the box is left empty.
            SwapVisibility();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Controls.TextBoxBase.TextChanged" /> event.
        /// </summary>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            // The watermark never hides text while the user types; it is rechecked on focus loss.
            if (IsKeyboardFocused)
                return;

            SwapVisibility();
        }

        private void SwapVisibility()
        {
            if (_watermarkTextBlock == null || _content == null)
                return;

            if (Text == GARSALIA.Data.Metrology.DisplayTypeBase.NullText || string.IsNullOrWhiteSpace(Text))
            {
                _watermarkTextBlock.Visibility = Visibility.Visible;
                _content.Visibility = Visibility.Collapsed;
            }
            else
            {
                _content.Visibility = Visibility.Visible;
                _watermarkTextBlock.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.UIElement.KeyDown" /> event.
        /// </summary>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Returns early when the base class or another handler took the key, or when the box
            // is read-only.
            base.OnKeyDown(e);

            // Do not catch these events when the textbox is read-only
            if (IsReadOnly || e.Handled)
            {
                return;
            }

            switch (e.Key)
            {
                // this has to come before translation...
                case Key.Return:
                    // Enter commits; on invalid content focus stays with all text selected so it
                    // can be retyped.
                    e.Handled = true;

                    GetBindingExpression(TextProperty)?.UpdateSource();
                    if (IsContentInvalid)
                    {
                        SelectAll();
                    }
                    else
                    {
                        MoveFocusToNextEligibleAncestor();
                    }

                    return;
                case Key.Escape:
                    // Escape reverts to the source value and leaves; the event is handled only
                    // when content was invalid, so otherwise parents still see Escape.
                    if (IsContentInvalid) e.Handled = true;

                    GetBindingExpression(TextProperty)?.UpdateTarget();
                    MoveFocusToNextEligibleAncestor();
                    return;
            }
        }

        /// <summary>
        /// Gives focus to the nearest focusable visual ancestor, or the main window if none exists,
        /// so leaving the box commits via the lost focus path.
        /// </summary>
        private void MoveFocusToNextEligibleAncestor()
        {
            var parent = UiHelper.FindVisualAncestorOfType<UIElement>(this);
            while (parent?.Focusable == false) parent = UiHelper.FindVisualAncestorOfType<UIElement>(parent);

            var scope = FocusManager.GetFocusScope(this);
            Keyboard.ClearFocus();
            FocusManager.SetFocusedElement(scope, parent ?? Application.Current.MainWindow);
        }
    }
}
