using System;
using System.Globalization;
using System.Windows.Data;

namespace UI.WpfCore.Converters
{
    /// <summary>
    /// Names an option of a drop-down display property (SelectableValue) as the property names it.
    /// Values: the option, the property's OptionName. Without a namer the option's own text is used.
    /// </summary>
    public class OptionNameConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Length > 1 && values[1] is Func<object, string> name ? name(values[0]) : values[0]?.ToString();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
