using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace UI.WpfCore.Converters
{
    /// <summary>
    /// Turns a callout's view-relative position (fractions of the parent) into a pixel margin.
    /// Values: relative left, relative top, parent ActualWidth, parent ActualHeight. Example:
    /// 0.25, 0.5 in a 400 x 200 parent gives a margin of 100, 100.
    /// </summary>
    public class CalloutRelativePositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 4 || !(values[0] is double left) || !(values[1] is double top) ||
                !(values[2] is double width) || !(values[3] is double height))
                return new Thickness(0);
            return new Thickness(left * width, top * height, 0, 0);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
