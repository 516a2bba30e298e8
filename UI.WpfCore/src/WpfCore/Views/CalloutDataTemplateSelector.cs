/*
 * Chooses the data template for a callout by reading the template key from the wrapped callout's
 * data view model, and falls back to the "CalloutNone" resource when that key is null or empty.
 */
using System.Windows;
using System.Windows.Controls;
using UI.BusinessLogic.Facade;

namespace UI.WpfCore.Views
{
    public class CalloutDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var wrapper = item as CalloutCubbyViewModel;
            var selectedCallout = wrapper?.CalloutToyViewModel;

            string templateStr = "CalloutNone";
            if (!string.IsNullOrEmpty(selectedCallout?.DataVM?.CalloutInfo.Template))
            {
                templateStr = selectedCallout.DataVM.CalloutInfo.Template;
            }
            return Application.Current.FindResource(templateStr) as DataTemplate;
        }
    }
}
