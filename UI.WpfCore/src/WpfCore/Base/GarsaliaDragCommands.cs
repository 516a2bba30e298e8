/*
 * Declares two attached ICommand properties, DragStartedCommand and DragEndedCommand, so that an
 * element can carry commands for the start and end of a drag. Static getter and setter helpers
 * read or write them on the element passed in.
 */
using Prism.Events;
using System.Windows;
using System.Windows.Input;

namespace UI.WpfCore.Base
{
    public class GarsaliaDragCommands : DependencyObject
    {
        /// <summary>
        /// Neither property registers a default, so the getters return null on any element where
        /// the command was never set.
        /// </summary>
        public static readonly DependencyProperty DragStartedCommandProperty = DependencyProperty.RegisterAttached("DragStartedCommand", typeof(ICommand), typeof(GarsaliaDragCommands));
        public static readonly DependencyProperty DragEndedCommandProperty = DependencyProperty.RegisterAttached("DragEndedCommand", typeof(ICommand), typeof(GarsaliaDragCommands));

        public static ICommand GetDragStartedCommand(DependencyObject d)
        {
            return (ICommand)d.GetValue(DragStartedCommandProperty);
        }

        public static void SetDragStartedCommand(DependencyObject d, ICommand value)
        {
            d.SetValue(DragStartedCommandProperty, value);
        }

        public static ICommand GetDragEndedCommand(DependencyObject d)
        {
            return (ICommand)d.GetValue(DragEndedCommandProperty);
        }

        public static void SetDragEndedCommand(DependencyObject d, ICommand value)
        {
            d.SetValue(DragEndedCommandProperty, value);
        }
    }
}
