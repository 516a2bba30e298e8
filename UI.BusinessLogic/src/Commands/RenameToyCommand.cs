/*
 * Renames one toy and keeps dependent names and displays in step. Do skips a null toy, a blank
 * name or an unchanged name, records the old name and calls ChangeName. ChangeName renames through
 * the building, optionally augmenting the name, and notifies container parents. It renames linked
 * play measurement targets whose names the user never edited, then refreshes according to the
 * toy's kind. For constructions it also renames the nominal, actual, computed nominal and filter
 * geometry children that the user has not renamed. Finish runs after every Do, Undo and Redo,
 * keeps the view model's NameChangedByUser flag in step and requests a dirt sweep.
 */
using System;
using System.Linq;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Managers;
using System.Threading.Tasks;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class RenameToyCommand : CommandBase
    {
        public RenameToyCommand(IFacade facade, Toy toy, string newName, bool changedByUser = true, bool augment = false) : base(facade)
        {
            Toy = toy;
            NewName = newName;
            ChangedByUser = changedByUser;
            _augment = augment;
        }

        public string NewName { get; set; }
        public Toy Toy { get; set; }
        public bool ChangedByUser { get; set; }
        /// <summary>
        /// When set before Do, the rename still happens, but the command reports itself as not
        /// undoable.
        /// </summary>
        public bool ForceSkipUndo { get; set; }

        private string _oldName;
        private readonly bool _augment;
        private bool _originalNameChangedByUser;
        /// <summary>
        /// Stays false when Do returns early, so a rejected or unchanged rename is never offered
        /// for undo.
        /// </summary>
        private bool _canUndo;

        protected override bool Undoable => _canUndo;

        public override async Task Do()
        {
            if (Toy == null || string.IsNullOrWhiteSpace(NewName))
            {
                return;
            }

            // An unchanged name returns before _oldName is recorded, so the command holds no undo
            // state.
            if (NewName == Toy.Name)
            {
                return;
            }

            _oldName = Toy.Name;
            _canUndo = !ForceSkipUndo;
            await ChangeName(NewName);
            Finish(false);
        }

        public override async Task Undo()
        {
            await ChangeName(_oldName);
            Finish(true);
        }

        public override async Task Redo()
        {
            await ChangeName(NewName);
            Finish(false);
        }

        private void Finish(bool isUndoing)
        {
            var vm = Facade.WaitForToyToBeWrapped(Toy);
            if (vm != null && ChangedByUser)
            {
                // Undoing puts back the flag saved by the last Do or Redo; otherwise the current
                // flag is saved and then set to true. Nothing changes when ChangedByUser is false
                // or the toy has no view model.
                if (isUndoing)
                {
                    vm.NameChangedByUser = _originalNameChangedByUser;
                }
                else
                {
                    _originalNameChangedByUser = vm.NameChangedByUser;
                    vm.NameChangedByUser = true;
                }
            }

            RequestDirtSweep();
        }

        public override string Description { get => Strings.Rename; set { } }

        private async Task ChangeName(string newName)
        {
            if (_augment)
            {
                Building.RenameToyAugmentIfNeeded(Toy, newName);
            }
            else
            {
                Building.RenameToy(Toy, newName);
            }

            // Each container holding the toy passes its Parent to the instance manager's
            // contents-changed notification.
            var parentsOfAnyContainer = Toy.WhoHoldsMe.Select(c => c.Parent);
            Facade.InstManager.OnContainerContentsChanged(parentsOfAnyContainer);

            if (Toy is IMeasurementTarget)
            {
                // Play targets whose data is this toy follow its name unless their view model says
                // the user renamed them; a target whose view model is null is left alone, because
                // null does not compare equal to false.
                var playMsts = Facade.PlayToysManager.ActivePlayList.GetPlayToys()
                    .OfType<PlayMeasurementTarget>().Where(p => p.GetData() == Toy).ToList();
                foreach (var playMst in playMsts)
                {
                    var toyVm = Facade.WaitForToyToBeWrapped(playMst);
                    if (toyVm?.NameChangedByUser == false)
                    {
                        // Toy.Name is read after the building rename, so the play target receives
                        // the name now stored on the toy rather than the requested string.
                        Building.RenameToy(playMst, Toy.Name);
                    }
                }
            }

            // The type checks below run in order, and each matching branch except the last
            // returns, so a toy gets only the first matching refresh.
            if (Toy is PointToy)
            {
                PostChangesToToy(Toy, false, true);
                return;
            }

            if (Toy is WatchWindowToy watch)
            {
                WatchWindowManager.NotifyWindowThatToyHasChanged(watch);
                return;
            }

            if (Toy is Construction construction)
            {
                await Facade.DemandDirtSweep();

                // Each format string receives the construction name as {0}; for the filter
                // geometry, a construction named Bore gives "Bore " followed by the localized
                // Filter_Geometry text.
                RenameChildDueToConstructionNameChange(construction.GetNominal(), construction, Strings._0__Nominal);
                RenameChildDueToConstructionNameChange(construction.GetActual(), construction, Strings._0__Actual);
                RenameChildDueToConstructionNameChange(construction.GetComputedNominal(), construction, Strings._0__Computed_Nominal);
                RenameChildDueToConstructionNameChange(construction.GetFilterGeometry(), construction, "{0} " + Strings.Filter_Geometry);

                var circularPatterns = Building.Root.Data.GetSpecificDescendentToys<CircularPatternDimensionToy>();
                var pathsToRoot = construction.GetAllPathsToRoot();
                foreach (var pattern in circularPatterns)
                {
                    var firstHolder = pattern.GetFirstHolderOfMe();
                    // A pattern counts as lying under the construction when its first holder
                    // appears on any of the construction's paths to the root.
                    var isDescendentOfConstruction = pathsToRoot.Any(pathToRoot => pathToRoot.Contains(firstHolder));
                    if (isDescendentOfConstruction)
                    {
                        PostChangesToToy(pattern, false, true);
                    }
                }

                return;
            }

            if (Toy is Instrument inst)
            {
                WatchWindowManager.RefreshInstrumentName(inst);
                return;
            }

            if (Toy is PlaneToy planeToy)
            {
                UpdateCrossSectionCutForPlaneNameChangeIfNeeded(planeToy, newName);
            }
        }

        private void RenameChildDueToConstructionNameChange(Toy toyToRename, Construction construction,
            string newName)
        {
            if (toyToRename == null)
            {
                return;
            }

            // Only children whose first holder has this construction as Parent are renamed; a
            // child held elsewhere keeps its name.
            if (toyToRename.GetFirstHolderOfMe().Parent != construction)
            {
                return;
            }

            // A child whose name the user edited keeps it.
            if (Facade.WaitForToyToBeWrapped(toyToRename).NameChangedByUser)
            {
                return;
            }

            Building.RenameToy(toyToRename, string.Format(newName, construction.Name));

            UpdateCrossSectionCutForPlaneNameChangeIfNeeded(toyToRename, newName);
        }

        private void UpdateCrossSectionCutForPlaneNameChangeIfNeeded(Toy toyToRename, string newName)
        {
            if (!(toyToRename is PlaneToy planeToy))
            {
                return;
            }

            // Only cross-section cut view models whose toy refers to this exact plane get their
            // name display refreshed; newName is not read here.
            var crossSectionCutToyVms = Facade.AllToyViewModelsOfType<UI.BusinessLogic.ViewModels.Toys.CrossSectionCutToyViewModel>();
            foreach (var crossSectionCut in crossSectionCutToyVms)
            {
                if (crossSectionCut.Toy.PlaneToyObject != planeToy)
                {
                    //crossSectionCut does not use the plane toy that has been renamed, so skip it
                    continue;
                }
                Facade.RequestRefresh(crossSectionCut.CutPlaneNameDisplay);
            }
        }
    }
}
