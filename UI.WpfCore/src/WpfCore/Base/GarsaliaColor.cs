/*
 * Declares an attached Color property called EditableColor that any WPF element can carry, with
 * static getter and setter helpers that read and write it on the element passed in.
 */
using Prism.Events;
using System.Windows;
using System.Windows.Media;

namespace UI.WpfCore.Base
{
    public class GarsaliaColor : DependencyObject
    {
        /// <summary>
        /// No value is set until SetEditableColor is called, so GetEditableColor returns
        /// Colors.Black from this metadata.
        /// </summary>
        public static readonly DependencyProperty EditableColorProperty = DependencyProperty.RegisterAttached("EditableColor", typeof(Color), typeof(GarsaliaColor), new PropertyMetadata(Colors.Black));

        public static Color GetEditableColor(DependencyObject d)
        {
            return (Color)d.GetValue(EditableColorProperty);
        }

        public static void SetEditableColor(DependencyObject d, Color value)
        {
            d.SetValue(EditableColorProperty, value);
        }
    }
}
