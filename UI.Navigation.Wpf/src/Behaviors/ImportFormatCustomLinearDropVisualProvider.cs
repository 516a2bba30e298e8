/*
 * Decides whether a drop placeholder is visible, and shows it only for the list named
 * UsedFieldsList, for lists inside a window tagged with that name, or when there is no container.
 */
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.DragDrop;
using System.Windows;
using System.Windows.Controls;
using UI.WpfCore.CoreLogic;
using UI.WpfCore.WindowSupport;

namespace UI.Navigation.Wpf.Behaviors
{
    public class ImportFormatCustomLinearDropVisualProvider : LinearDropVisualProvider
    {
        public override void VisualizeDropPlaceholderStarted(RadListBoxItem container, Panel panel, object dataItem, FrameworkElement dropVisual)
        {
            // Throws if no GarsaliaWindow ancestor exists or its Tag is null.
            string destVisualName = container?.ParentSelector != null ? VisualHelpers.FindAncestor<GarsaliaWindow>(container.ParentSelector).Tag.ToString() : null;
            string destinationName = container?.ParentSelector?.Name;

            // A null container or a list named UsedFieldsList shows the line before the window tag
            // is checked. A list named SourceFields in a window tagged UsedFieldsList also shows
            // it.
            if (container == null || destinationName == "UsedFieldsList")
                dropVisual.Visibility = Visibility.Visible;
            else if(destVisualName == "UsedFieldsList")
                dropVisual.Visibility = Visibility.Visible;
            else
                dropVisual.Visibility = Visibility.Collapsed;
            
            base.VisualizeDropPlaceholderStarted(container, panel, dataItem, dropVisual);
        }
    }
}
