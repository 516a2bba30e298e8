/*
 * Extends TextBox with two bindable values, a validation message (default null) and an
 * invalid-content flag (default false), for templates or bindings to display; nothing in the class
 * itself reads or changes them.
 */
using System.Windows;
using System.Windows.Controls;

namespace UI.WpfCore.Controls
{
    public class TextBoxWithValidation : TextBox
    {
        /// <summary>
        /// Registered under the same name as its CLR wrapper so XAML and bindings resolve to it.
        /// </summary>
        public static readonly DependencyProperty ValidationMessageProperty =
            DependencyProperty.Register("ValidationMessage", typeof(string), typeof(TextBoxWithValidation),
                new PropertyMetadata(null));

        public string ValidationMessage
        {
            get { return (string) GetValue(ValidationMessageProperty); }
            set { SetValue(ValidationMessageProperty, value); }
        }

        public static readonly DependencyProperty IsContentInvalidProperty =
            DependencyProperty.Register("IsContentInvalid", typeof(bool), typeof(TextBoxWithValidation),
                new PropertyMetadata(false));

        public bool IsContentInvalid
        {
            get { return (bool) GetValue(IsContentInvalidProperty); }
            set { SetValue(IsContentInvalidProperty, value); }
        }
    }
}
