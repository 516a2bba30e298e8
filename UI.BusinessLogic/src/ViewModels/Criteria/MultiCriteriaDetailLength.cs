/*
 * Lets several length criteria details be shown as one by telling the generic multi-detail base
 * how to merge length values and read length displays.
 */
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Settings;
using GARSALIA.Data.Metrology;
using UI.Localization;

namespace UI.BusinessLogic.ViewModels.Criteria
{
    public class MultiCriteriaDetailLength : MultiCriteriaDetailViewModel<LengthValue, DisplayLength>
    {
        public MultiCriteriaDetailLength(List<CriteriaDetailViewModel<LengthValue, DisplayLength>> sourceItems, IFacade facade) :
            base(facade, sourceItems)
        {
        }

        protected override LengthValue Factory(IEnumerable<LengthValue> items)
        {
            var lengthValues = items.ToList();
            // Merges the values into one MultiLengthValue that is visible when any source value is
            // visible; the panel view model is read through a lambda, so it is fetched only when
            // needed.
            return new MultiLengthValue(_facade,lengthValues, SourceItems, () => _facade.CriteriaPanelViewModel)
            {
                VisibilityCheck = () => lengthValues.Any(i => i.VisibilityCheck()),
            };
        }

        protected override double? GetValue(DisplayLength display)
        {
            return display.Value;
        }

        protected override string GetDisplayValue(DisplayLength display)
        {
            return display.DisplayValue;
        }
    }
}
