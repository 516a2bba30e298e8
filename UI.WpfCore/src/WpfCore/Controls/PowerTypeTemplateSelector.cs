/*
 * Picks the data template for a power item from the PowerType of the PowerObject inside a
 * PowerObjectWrapper. The four templates are assigned from outside, and one left unset is returned
 * as null. Items that are not wrappers, or that have no PowerObject, get BlankTemplate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UI.BusinessLogic.Bindables.Instruments;
using GARSALIA.Instruments;

namespace UI.WpfCore.Controls
{
    public class PowerTypeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MainsPowerTemplate { get; set; }
        public DataTemplate POETemplate { get; set; }
        public DataTemplate BatteryTemplate { get; set; }
        public DataTemplate BlankTemplate { get; set; }


        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var wrapper = item as PowerObjectWrapper;
            if (wrapper == null)
            {
                return this.BlankTemplate;
            }

            if (wrapper.PowerObject == null)
            {
                return this.BlankTemplate;
            }

            // Mains and Power over Ethernet each get their own template.
            switch (wrapper.PowerObject.PowerType)
            {
                case PowerType.Mains:
                    return MainsPowerTemplate;
                // Battery and BatteryProblem share the battery template.
                case PowerType.Battery:
                case PowerType.BatteryProblem:
                    return BatteryTemplate;
                
                case PowerType.PowerOverEthernet:
                    return POETemplate;
            }

            // A PowerType without a case here throws instead of falling back to BlankTemplate, so
            // a new enum member needs a case added.
            throw new ArgumentOutOfRangeException();
        }
    }

}
