using System;
using System.Windows;
using System.Windows.Controls;

namespace UI.WpfCore.Behaviors
{
    /// <summary>
    /// Sizes a combo box to its widest item.
    /// </summary>
    public static class ComboBoxExtensionMethods
    {
        /// <summary>
        /// Once the box is loaded, sets its width to the widest item's text plus room for the
        /// drop-down button; items assigned later are measured at that point too.
        /// </summary>
        public static void SetWidthFromItems(this ComboBox comboBox)
        {
            comboBox.Loaded += (s, e) =>
            {
                double widest = 0;
                foreach (var item in comboBox.Items)
                {
                    var text = new TextBlock
                    {
                        Text = item?.ToString() ?? string.Empty,
                        FontFamily = comboBox.FontFamily,
                        FontSize = comboBox.FontSize
                    };
                    text.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    widest = Math.Max(widest, text.DesiredSize.Width);
                }
                if (widest > 0)
                    comboBox.Width = widest + comboBox.Padding.Left + comboBox.Padding.Right + SystemParameters.VerticalScrollBarWidth + 8;
            };
        }
    }
}
