/*
 * Turns an elapsed TimeSpan into a localized relative-time phrase from the Strings resources,
 * wrapped in the Measured__0_ format. It uses the largest unit that is at least one, and it works
 * one way only.
 */
using System;
using System.Windows.Data;
using UI.Localization;

namespace UI.WpfCore.Controls
{
    public class MinutesToTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or any value that is not a TimeSpan gives an empty string, without the Measured
            // wrapper.
            if (!(value is TimeSpan))
            {
                return "";
            }

            TimeSpan timespan = (TimeSpan)value;

            // Days, Hours and Minutes are components, not totals: 1 day 5 hours gives Days 1 and
            // Hours 5, so the days branch wins.
            var days = timespan.Days;
            var hours = timespan.Hours;
            var mins = timespan.Minutes;

            string str = null;
            // Anything over 365 days becomes one fixed phrase, while 1 to 365 days report the day
            // count.
            if (days > 365)
            {
                str = Strings.over_a_year_ago;
            }
            else if (days >= 1)
            {
                if (days == 1)
                    str = Strings.a_day_ago;
                else
                    str = string.Format(Strings._0__days_ago, days);
            }
            else if (hours >= 1)
            {
                // A span of 2 h 30 min reaches the last case with (2, 30), and 1 h 0 min uses the
                // one-hour format with 0.
                if (hours == 1 && mins == 1)
                    str = Strings.one_hour_one_minute_ago;
                else if (hours == 1)
                    str = string.Format(Strings.one_hour_0___minutes_ago, mins);
                else if (hours > 1 && mins == 1)
                    str = string.Format(Strings._0__hours_one_minute_ago, hours);
                else if (hours > 1 && mins != 1)
                    str = string.Format(Strings._0__hours___1__minutes_ago, hours, mins);
            }
            else if (mins >= 1)
            {
                if (mins == 1)
                    str = Strings.one_minute_ago;
                else
                    str = string.Format(Strings._0__minute_ago, mins);
            }
            else
            {
                // Spans under a minute end here, as do negative spans, whose components are all
                // zero or negative.
                str = Strings.a_few_seconds_ago;
            }
            return string.Format(Strings.Measured__0_, str);
        }

        /// <summary>
        /// Always throws, so any binding using this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
