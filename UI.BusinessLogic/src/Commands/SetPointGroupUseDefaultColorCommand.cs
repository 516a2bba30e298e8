/*
 * Undoable command that sets UsingSpecialColor on the view models of several point groups to one
 * desired value. Do skips groups that already have the value, flips the rest, and keeps only the
 * flipped groups. Undo and Redo flip that same kept list again. Because a flip is a toggle and
 * only changed groups are kept, Undo restores each group's earlier state and Redo reapplies the
 * change. Each flip notifies the building and requests a redraw of the group's child point view
 * models.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Command to set whether point groups use their special color
    /// </summary>
    public class SetPointGroupUseDefaultColorCommand : CommandBase
    {
        /// <summary>
        /// Create <see cref="SetPointGroupUseDefaultColorCommand"/> to set the special color use of the given
        /// point groups
        /// </summary>
        public SetPointGroupUseDefaultColorCommand(IFacade facade, List<PointGroupToy> pointGroupToys,
            bool desiredValue) : base(facade)
        {
            _pointGroupToys = pointGroupToys;
            _newSetting = desiredValue;
        }

#pragma warning disable 114
        /// <inheritdoc />
        public override async Task Do()
#pragma warning restore 114
        {
            // Collects only the groups whose setting actually changes.
            var changedPointGroups = new List<PointGroupToy>();
            foreach (var pointGroupToy in _pointGroupToys)
            {
                // The view model is cast to PointGroupToyViewModel, so every group's view model
                // must be of that type.
                var pointGroupVm = (PointGroupToyViewModel)Facade.WaitForToyToBeWrapped(pointGroupToy);
                // Groups already at the desired value are left out, so Undo will not flip them the
                // wrong way.
                if (pointGroupVm.UsingSpecialColor == _newSetting)
                {
                    continue;
                }

                changedPointGroups.Add(pointGroupToy);
                SwapSetting(pointGroupVm, pointGroupToy);
            }

            // After Do, the field holds only the changed subset. For example, with three groups of
            // which one already matches, it keeps two, and Undo flips only those two.
            _pointGroupToys = changedPointGroups;
            if (!_pointGroupToys.Any())
            {
                // When no group changed, LastResult is set to false.
                LastResult = false;
            }
        }

#pragma warning disable 114
        /// <inheritdoc />
        public override async Task Undo()
#pragma warning restore 114
        {
            SwapChangedToys();
        }

        /// <inheritdoc />
#pragma warning disable 114
        public override async Task Redo()
#pragma warning restore 114
        {
            SwapChangedToys();
        }

        /// <summary>
        /// Undo and Redo can share this method because flipping twice restores a value; it relies
        /// on Do having pruned the list.
        /// </summary>
        private void SwapChangedToys()
        {
            foreach (var pointGroupToy in _pointGroupToys)
            {
                var pointGroupVm = (PointGroupToyViewModel)Facade.WaitForToyToBeWrapped(pointGroupToy);
                SwapSetting(pointGroupVm, pointGroupToy);
            }
        }

        private void SwapSetting(PointGroupToyViewModel vm, PointGroupToy ptGroup)
        {
            // The value is negated rather than set to _newSetting so that the same step serves
            // Undo.
            vm.UsingSpecialColor = !vm.UsingSpecialColor;
            var ptVms = ptGroup.GetDirectChildToys().OfType<PointToy>()
                .Select(childPt => (PointToyViewModel)Facade.ViewModelForToy(childPt)).Where(ptVm => ptVm != null)
                .ToList(); // Save for later

            // The group gets the cosmetic-change notice, while only its direct child point view
            // models are redrawn.
            Facade.Building.OnToyCosmeticChange(ptGroup);
            Facade.RequestGraphicsUpdateForObjects(ptVms);
        }


        #region Descriptions

        /// <inheritdoc />
        public override string Description { get => Strings.SetColorText; set { } }

        #endregion Descriptions


        #region Private Data Members

        /// <summary>
        /// Not readonly, because Do replaces it with the changed subset.
        /// </summary>
        private List<PointGroupToy> _pointGroupToys;
        private readonly bool _newSetting;

        #endregion Private Data Members
    }
}
