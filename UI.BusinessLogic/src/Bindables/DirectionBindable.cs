/*
 * Builds three display values for one view model's physical toy in the constructor and exposes
 * them as getter-only properties tagged for the same composite group. The vector value reads the
 * toy's direction and turns an edit into a command, while the two buttons either open the edit
 * dialog or return a reverse command.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces;
using UI.Interfaces.Data;

using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// Groups a direction vector with edit and reverse buttons under one composite; all three share
    /// group, order 1000 and visibility.
    /// </summary>
    public class DirectionBindable : RefreshableVmBase
    {
        /// <summary>
        /// Direction of the view model's physical toy: edited in place or in the normal-vector
        /// dialog, or reversed.
        /// </summary>
        public DirectionBindable(IFacade facade, IToyViewModel viewModel, System.Func<IMultiPanel> panel)
        {
            // The cast gives null for a toy that is not a PhysicalToy, and the null-conditional
            // call in DataSource then yields no direction.
            var toy = viewModel.GetToy() as PhysicalToy;
            // An edit becomes a SetDirectionCommand over a one-item list, so the change runs
            // through the command mechanism.
            Direction = new UnitVectorValue(() => facade, () => Strings.Direction)
            {
                DataSource = () => toy?.GetDirection(),
                CommandWhenChanged = direction => new SetDirectionCommand(facade, new System.Collections.Generic.List<PhysicalToy> { toy }, direction)
            };
            EditDirectionButtonValue = new ButtonValue(() => Strings.Direction, () => Strings.Edit, DisplayPropertyTooltip.None, HorizontalAlignment.Left)
            {
                OnUserClicked = () =>
                {
                    // OfType keeps the view model only if it is an IPhysicalToyViewModel. The
                    // dialog is shown and forgotten, and returning null means the click itself
                    // issues no command.
                    new EditNormalVectorViewModel(facade, System.Linq.Enumerable.OfType<IPhysicalToyViewModel>(new[] { viewModel }), panel, () => Strings.Edit_Direction).ShowAndForget();
                    return null;
                }
            };
            // Reversal is handed back as a command for the toy rather than applied here.
            ReverseDirectionButtonValue = new ButtonValue(() => Strings.Direction, () => Strings.Reverse, DisplayPropertyTooltip.None, HorizontalAlignment.Left)
            {
                OnUserClicked = () => new ReverseDirectionCommand(facade, toy)
            };
        }

        /// <summary>
        /// These properties have only getters, so the values built in the constructor stay the same
        /// for the life of the instance.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.Direction)]
        public UnitVectorValue Direction { get; }

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.Direction)]
        public ButtonValue EditDirectionButtonValue
        {
            get;
        }

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.Direction)]
        public ButtonValue ReverseDirectionButtonValue
        {
            get;
        }
    }
}
