/*
 * Tracks whether the user is typing in a tolerance input, so the bound value is written to its
 * source only at set points: Return, Tab or loss of focus. The first editing key saves the current
 * text and sets the in-edit flag, and Escape puts the saved text back. Return or Tab, and loss of
 * focus, write a pending edit through a two-way or default-mode binding of ValueProperty and reset
 * both fields. Return with a valid value then sends keyboard focus to the main window's
 * MainShellBody element. Two property callbacks build the clear button's style and wrap its
 * command.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Prism.Commands;
using Telerik.Windows.Controls;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;

namespace UI.WpfCore.Controls
{
    public partial class ToleranceTextInput
    {
        /// <summary>
        /// Text from before the current edit began, or null when no edit is pending; it is captured
        /// only once per edit, on the first editing key.
        /// </summary>
        string _oldValue = null;
        /// <summary>
        /// True from the first editing key until the next commit or focus gain.
        /// </summary>
        bool _inEdit = false;
        private static IDispatcher _dispatcher;

        /// <summary>
        /// Resolved from the IoC container on first use and cached in a static field, so all
        /// instances share one dispatcher.
        /// </summary>
        private static IDispatcher _dispatcherHelper => _dispatcher ??
                                                        (_dispatcher = IoC.Current.Container
                                                            .GetInstance<IDispatcher>());

        #region DependencyProperties

        public static readonly DependencyProperty ToleranceHasFocusProperty =
            DependencyProperty.Register(nameof(ToleranceHasFocus), typeof(bool), typeof(ToleranceTextInput),
                new PropertyMetadata(false));

        public static readonly DependencyProperty ControlValueIsInvalidProperty =
            DependencyProperty.Register(nameof(ControlValueIsInvalid), typeof(bool),typeof(ToleranceTextInput),
                new PropertyMetadata(false));

        public static readonly DependencyProperty ClearButtonContentProperty =
            DependencyProperty.Register(nameof(ClearButtonContent), typeof(object), typeof(ToleranceTextInput),
                new UIPropertyMetadata(SetClearButtonContent));

        public static readonly DependencyProperty ClearButtonCommandProperty =
            DependencyProperty.Register(nameof(ClearButtonCommand), typeof(object), typeof(ToleranceTextInput),
                new UIPropertyMetadata(ConnectClearCommand));

        #endregion


        public ToleranceTextInput()
        {
            InitializeComponent();
            // Registered with handledEventsToo set to true, so keys and focus changes still arrive
            // when an inner part of the control has already handled them.
            AddHandler( PreviewKeyDownEvent, (RoutedEventHandler)(EvaluateKeyStatus), true);
            AddHandler( GotFocusEvent, (RoutedEventHandler)(FocusChanged), true);
            AddHandler( LostFocusEvent, (RoutedEventHandler)(FocusChanged), true);
        }

        private void EvaluateKeyStatus(object sender, RoutedEventArgs e)
        {
            var keyPressed = ((KeyEventArgs) e).Key;

            // Escape restores the saved text and forgets it; the key then still goes through the
            // editing-key check below.
            if (keyPressed == Key.Escape)
            {
                if (_oldValue != null)
                    (e.Source as ToleranceTextInput).Text = _oldValue;
                _oldValue = null;
            }
            
            if (keyPressed == Key.Return || keyPressed == Key.Tab)
            {
                var bindingExpression = (e.Source as ToleranceTextInput).GetBindingExpression(ToleranceTextInput.ValueProperty);
                // Only a binding that can write back is used; with a one-way binding, Return and
                // Tab skip the commit, the refresh and the focus move alike.
                if (bindingExpression != null && (bindingExpression.ParentBinding.Mode == BindingMode.TwoWay ||
                   bindingExpression.ParentBinding.Mode == BindingMode.Default))
                {
                    if (_inEdit)
                    {
                        bindingExpression.UpdateSource();
                        // Marking Tab handled after an invalid commit keeps focus on the control
                        // and its bad value; Return has no such block.
                        if (ControlValueIsInvalid==true && keyPressed == Key.Tab)
                            e.Handled = true;
                        _inEdit = false;
                        _oldValue = null;
                    }


                    // BindableText is raised even when no edit was pending, so the display
                    // re-reads its value after every Return or Tab.
                    var radicalMtiVmBase = (e.Source as ToleranceTextInput).DataContext as GarsaliaLightVmBase;
                    if (radicalMtiVmBase != null) radicalMtiVmBase.RaisePropertyChanged("BindableText");

                    // Handed to the dispatcher's BeginInvoke instead of being called here
                    // directly.
                    if (keyPressed == Key.Return && !ControlValueIsInvalid)

                        _dispatcherHelper.BeginInvoke(() =>
                        {
                            Keyboard.Focus(
                                (Application.Current.MainWindow?.FindName("MainShellBody") as
                                    FrameworkElement));
                        });
                }
            }
            else
            {
                // Any other key that counts as editing starts an edit unless the control is
                // read-only; later editing keys find the flag set and keep the first saved text.
                if (IsAlphaNumericCharacter(keyPressed))
                {
                    if (!_inEdit)
                    {
                        if((e.Source as ToleranceTextInput).IsReadOnly)
                            return;
                        if(_oldValue == null)
                            _oldValue = (e.Source as ToleranceTextInput).Text;

                        _inEdit = true;
                    }
                }
            }
        }

        /// <summary>
        /// Rejects modifier, arrow, Home, End and Tab keys, then matches the Key enum name rather
        /// than the typed character. Key.D5 gives "D5" and Key.A gives "A", and both match; names
        /// such as Back, Delete and Space also match because they begin with letters.
        /// </summary>
        private bool IsAlphaNumericCharacter(Key keyPressed)
        {
            if (DisallowCtrlKeys(keyPressed)) return false;

            if (DisallowShiftKeys(keyPressed)) return false;

            if (DisallowAltKeys(keyPressed)) return false;

            if (DisallowNavigationKeys(keyPressed)) return false;

            if (keyPressed == Key.LeftCtrl || keyPressed == Key.RightCtrl || keyPressed == Key.Tab)
                return false;

            var isAlphaNumeric = new Regex("(?i)^[a-zA-Z0-9+\\-*,]+");
            return isAlphaNumeric.IsMatch(keyPressed.ToString());
        }

        private bool DisallowCtrlKeys(Key keyPressed)
        {
            if (keyPressed == Key.RightCtrl || keyPressed == Key.LeftCtrl)
            {
                return true;
            }
            return false;
        }

        private bool DisallowShiftKeys(Key keyPressed)
        {
            if (keyPressed == Key.RightShift || keyPressed == Key.LeftShift)
            {
                return true;
            }
            return false;
        }

        private bool DisallowAltKeys(Key keyPressed)
        {
            if (keyPressed == Key.RightAlt || keyPressed == Key.LeftAlt)
            {
                return true;
            }
            return false;
        }

        private bool DisallowNavigationKeys(Key keyPressed)
        {
            if (keyPressed == Key.Home || keyPressed == Key.End || keyPressed == Key.Left || keyPressed == Key.Right || keyPressed == Key.Up || keyPressed == Key.Down)
                return true;
            return false;
        }

        public bool ToleranceHasFocus
        {
            get { return (bool) GetValue(ToleranceHasFocusProperty); }
            set { SetValue(ToleranceHasFocusProperty, value); }
        }

        public bool ControlValueIsInvalid
        {
            get { return (bool)GetValue(ControlValueIsInvalidProperty); }
            set { SetValue(ControlValueIsInvalidProperty, value); }
        }

        public object ClearButtonContent
        {
            get { return GetValue(ClearButtonContentProperty); }
            set { SetValue(ClearButtonContentProperty, value); }
        }

        public object ClearButtonCommand
        {
            get { return GetValue(ClearButtonCommandProperty); }
            set { SetValue(ClearButtonCommandProperty, value); }
        }

        void FocusChanged(object sender, RoutedEventArgs e)
        {
            var source = sender as ToleranceTextInput;
            var bindingExpression = source.GetBindingExpression(ValueProperty);
            // One handler serves both GotFocus and LostFocus, so the routed event's name tells
            // them apart.
            if (e.RoutedEvent.Name.Equals(nameof(GotFocus)))
            {
                // Gaining focus clears the in-edit flag but keeps any saved text.
                if (_inEdit)
                {
                    _inEdit = false;
                }
                ToleranceHasFocus = true;
                return;
            }

            ToleranceHasFocus = false;

            if (source.IsReadOnly)
                return;

            // Losing focus on an editable control writes a pending edit through a two-way or
            // default binding, then resets the edit state.
            if (_inEdit && bindingExpression != null)
            {
                if (bindingExpression.ParentBinding.Mode == BindingMode.TwoWay ||
                    bindingExpression.ParentBinding.Mode == BindingMode.Default)
                {
                    bindingExpression.UpdateSource();
                    _inEdit = false;
                    _oldValue = null;
                }
            }

        }

        /// <summary>
        /// Runs when ClearButtonContent changes and rebuilds the clear button style from scratch: a
        /// fixed 16 by 16 RadButton, plus, when the content's string form is not blank, a
        /// ContentControl templated by the application resource with that key. FindResource throws
        /// if no resource has that key; a resource that is not a ControlTemplate leaves the
        /// template null.
        /// </summary>
        private static void SetClearButtonContent(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var control = dependencyObject as ToleranceTextInput;
            if (control == null) return;

            var style = new Style { TargetType = typeof(RadButton) };
            style.Setters.Add(new Setter(HeightProperty, 16d));
            style.Setters.Add(new Setter(WidthProperty, 16d));

            string resourceKey = control.ClearButtonContent?.ToString();
            if (!string.IsNullOrWhiteSpace(resourceKey))
            {
                var template = Application.Current.FindResource(resourceKey) as ControlTemplate;
                var star = new ContentControl() { Template = template };
                style.Setters.Add(new Setter(ContentControl.ContentProperty, star));
            }
            control.ClearButtonStyle = style;
        }

        /// <summary>
        /// Wraps the bound command so the clear button runs it with a null parameter, ignoring the
        /// button's own argument. The value must implement ICommand, which the cast checks only
        /// when the button fires; a null value returns early and leaves ClearCommand as it was.
        /// </summary>
        private static void ConnectClearCommand(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var control = dependencyObject as ToleranceTextInput;
            if (control?.ClearButtonCommand == null) return;

            control.ClearCommand = new DelegateCommand<object>(arg => { ((ICommand)control.ClearButtonCommand).Execute(null); });
        }
    }
}
