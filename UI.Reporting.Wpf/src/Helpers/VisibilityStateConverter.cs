using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using UI.Interfaces.Data;

namespace UI.Reporting.Wpf.Helpers
{
    /// <summary>
    /// Shows a drawing item whose VisibilityState is Visible (or a visible variant) and collapses it
    /// otherwise; back, Visible and Hidden.
    /// </summary>
    public class VisibilityStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as VisibilityState?)
            {
                case VisibilityState.Visible:
                case VisibilityState.VisibleButLocked:
                case VisibilityState.PartiallyVisible:
                case null:
                    return Visibility.Visible;
                default:
                    return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is Visibility.Visible ? VisibilityState.Visible : VisibilityState.Hidden;
    }
}
