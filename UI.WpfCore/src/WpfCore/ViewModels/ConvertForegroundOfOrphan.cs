/*
 * Picks the foreground brush for a key entry: the ErrorBrush application resource when the bound
 * value is boolean true, otherwise PrimaryForegroundBrush. TryFindResource returns null if the key
 * is missing. ConvertBack throws, so only one-way binding works.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace UI.WpfCore.ViewModels
{
    public class ConvertForegroundOfOrphan : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool isOrphaned && isOrphaned)
            {
                return Application.Current.TryFindResource("ErrorBrush");
            }

            return Application.Current.TryFindResource("PrimaryForegroundBrush");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
