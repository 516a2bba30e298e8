/*
 * Supplies the shared color parsing for multi-box color commands, turning a command parameter into
 * a WPF Color: a Color passes through unchanged, anything else is read as a string by
 * ColorConverter, and null is returned when that yields no Color.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Telerik.Windows.Controls;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.Reporting.Wpf.RichTextBoxCommands
{
    public abstract class MultiChangeColorCommand : MultiRadRichTextCommand
    {
        protected MultiChangeColorCommand(Dictionary<DrawingAnnotation, RadRichTextBox> boxes, IFacade facade) : base(boxes, facade)
        { }

        protected static Color? CreateColor(object parameter)
        {
            Color? returnValue = null;
            if (parameter is Color color)
                returnValue = color;
            else if (ColorConverter.ConvertFromString((string)parameter) is Color convertedColor)
                returnValue = convertedColor;
            return returnValue;
        }
    }
}
