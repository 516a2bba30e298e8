/*
 * Chooses the data template for slim callouts. Only a wrapped CalloutRegionalValueToyViewModel
 * supplies its own template key; any other item, including null, gets the "CalloutNone" resource.
 */
using System.Windows;
using System.Windows.Controls;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Toys;

namespace UI.WpfCore.Views
{
    public class CalloutSlimDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var wrapper = item as CalloutCubbyViewModel;
            if (wrapper != null)
            {
                var newerTemplate = wrapper.CalloutToyViewModel as CalloutRegionalValueToyViewModel;
                if (newerTemplate != null)
                {
                    // TryFindResource returns null for a missing key, so the cast yields a null
                    // template rather than throwing.
                    return (DataTemplate)Application.Current.TryFindResource(newerTemplate.CalloutInfo.Template);
                }
            }

            return (DataTemplate)Application.Current.TryFindResource("CalloutNone");
        }
    }
}
