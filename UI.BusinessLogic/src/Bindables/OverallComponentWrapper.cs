/*
 * Binds a weight toy's OverallWeight to a checkbox and a unitless number field. The checkbox shows
 * checked whenever the weight is positive, and toggling it sets the weight to 1 or 0. The number
 * field edits the value directly, with a floor of zero. Both edits go through
 * GetCommandForNewValue, which builds a property-set command on the weight.
 */
using System;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using GARSALIA.Core;
using UI.Interfaces.Attributes;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.Commands.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    public class OverallComponentWrapper : WeightWrapperBase
    {
        private UnitlessValue _componentValue;
        private BoolValue _usingComponent;

        public OverallComponentWrapper(IFacade facade, WeightToyVector weight, Func<bool> componentValueVisible, Func<bool> checkBoxVisible) 
            : base(facade, weight, componentValueVisible, checkBoxVisible)
        {
        }

        /// <summary>
        /// Unchecking writes 0 and checking writes 1, so a custom weight such as 2.5 becomes 1 once
        /// the box is cleared and checked again.
        /// </summary>
        [Refreshable]
        public override BoolValue UsingComponent => _usingComponent ??= new BoolValue(() => Strings.Overall_Weight,
            DisplayPropertyTooltip.None)
        {
            DataSource = () => ((WeightToy)Weight).OverallWeight > 0,
            OnUserChanged = () => GetCommandForNewValue(_usingComponent.BuildingValue ? 1 : 0)
        };

        [Refreshable]
        public override UnitlessValue ComponentValue => _componentValue ??= new UnitlessValue(() => _facade, () => Strings.Overall_Weight,
            DisplayPropertyTooltip.None, false, -1)
        {
            MinValue = 0,
            DataSource = () => ((WeightToy)Weight).OverallWeight,
            OnUserChanged = () => GetCommandForNewValue(_componentValue.BuildingValue)
        };

        /// <summary>
        /// Sets OverallWeight by name on Weight, passing Weight again as the final argument.
        /// </summary>
        public override ICommandBase GetCommandForNewValue(double newValue)
        {
            return new SetPropertyOrFieldCommand(Weight.GetFacade(), Weight, nameof(WeightToy.OverallWeight),
                newValue, Weight);
        }
    }
}
