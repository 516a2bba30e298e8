/*
 * Lets several angle criteria details be shown as one by telling the generic multi-detail base how
 * to merge angle values and read angle displays.
 */
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces;
using UI.Settings;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.ViewModels.Criteria
{
    public class MultiCriteriaDetailAngle : MultiCriteriaDetailViewModel<AngleValue, DisplayAngle>
    {
        public MultiCriteriaDetailAngle(List<CriteriaDetailViewModel<AngleValue, DisplayAngle>> sourceItems, IFacade facade) :
            base(facade, sourceItems)
        {
            
        }

        protected override AngleValue Factory(IEnumerable<AngleValue> items)
        {
            var angleValues = items.ToList();
            // Merges the values into one MultiAngleValue that is visible when any source value is
            // visible; the panel view model is read through a lambda, so it is fetched only when
            // needed.
            return new MultiAngleValue(_facade,angleValues, SourceItems,()=>_facade.CriteriaPanelViewModel)
            {
                VisibilityCheck = () => angleValues.Any(i => i.VisibilityCheck()),
            };
        }

        protected override double? GetValue(DisplayAngle display)
        {
            return display.Value;
        }

        protected override string GetDisplayValue(DisplayAngle display)
        {
            return display.DisplayValue;
        }
    }
}
