/*
 * Clears previously measured data for the selected toys and then moves the measurement focus. Do
 * first runs a nested DeleteCommand on the holders of the data the building reports for removal.
 * Then, if a primary HUD model exists, it does one of two things: with no selection it activates
 * the first play toy of the active play list, and otherwise it sets a measurement target picked by
 * GetTargets. Each nested command is kept in a field so that Undo can reverse them in the opposite
 * order to Do.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class RemeasureCommand : CommandBase
    {
        /// <summary>
        /// These fields stay null when Do skips their branch, and Undo checks for that.
        /// </summary>
        private DeleteCommand _deleteCommand;
        private SetMeasurementTargetCommand _setMeasurementTargetCommand;


        #region Constructors

        /// <summary>
        /// May be null; Do and GetTargets treat null like an empty selection.
        /// </summary>
        public List<Toy> SelectedToys { get; }
        public override string Description { get; set; } = Strings.Remeasure;

        private SetActivePlayToyCommand _setFirstActive;
        public RemeasureCommand(IFacade facade, List <Toy> selectedToys) : base(facade)
        {
            SelectedToys = selectedToys;          
        }

        #endregion


        /// <summary>
        /// Gathers measurement targets among the selected toys and their descendants, with
        /// duplicates removed, and maps each to its measurement-order cubby. It keeps only targets
        /// whose cubby appears in the facade's measurement-feature cubbies and whose view model is
        /// present and not skipped. Results are keyed by the cubby's index, so the SortedList
        /// iterates in measurement order. Returns null when SelectedToys is null.
        /// </summary>
        private SortedList<int, IMeasurementTarget> GetTargets()
        {
            if (SelectedToys == null)
                return null;

            List<Cubby> cubbies = this.Facade.GetMeasurementFeaturesCubbies();
            List<IMeasurementTarget> targets = SelectedToys.SelectMany(t => t.GetSpecificChildToysAndDrillContainers<IMeasurementTarget>()).ToList();
            targets.AddRange(SelectedToys.OfType<IMeasurementTarget>());
            // Example: with cubbies [A, B, C], t1 in C, t2 in A and t3 in a cubby not listed, the
            // result is {0: t2, 2: t1}; t3 is dropped by its index of -1. Two targets in the same
            // cubby give the same key, and ToDictionary throws on that.
            return new SortedList<int, IMeasurementTarget>(targets.Distinct()
                    .Select(t =>  new { t, by = this.Facade.GetMeasurementOrderCubbyForMeasurementTarget(t) })
                    .Select(a => new { a, index = cubbies.IndexOf(a.by)})
                    .Where(a => a.index > -1)
                    .Select(a => new { a, playToyVm = (IPlayToyViewModel)this.Facade.ViewModelForToy(a.a.by.Data)})
                    .Where(a => a.playToyVm?.Skip == false)
                    .Select(a => new { index = a.a.index, a.a.a.t })
                    .ToDictionary(o => o.index, o=> o.t));
        }

        public override async Task Do()
        {
            List<Toy> toysTobeRemoved = this.Facade.Building.PrepareListOfMeasuredDataToRemove(SelectedToys);
            if (toysTobeRemoved.Any())
            {
                // The delete acts on each toy's first holder cubby rather than on the toy itself.
                IEnumerable<Cubby> holder = toysTobeRemoved.Select(t => t.GetFirstHolderOfMe());
                _deleteCommand = new DeleteCommand(this.Facade, holder);
                await this.DoNestedCommand(_deleteCommand);
            }

            var vm = this.Facade.InstManager.PrimaryHudModel;
            if (vm != null)
            {
                if (SelectedToys == null || !SelectedToys.Any())
                {
                    // Only the first cubby is looked at; if its Data is not a PlayToy, nothing is
                    // activated.
                    if (this.Facade.PlayToysManager.ActivePlayList.Children.OfType<Cubby>().FirstOrDefault()?.Data is PlayToy ptoy)
                    {
                        _setFirstActive = new SetActivePlayToyCommand(this.Facade, ptoy, true);
                        await this.DoNestedCommand(_setFirstActive);
                    }
                }
                else
                {
                    // GetTargets cannot return null here because SelectedToys is non-null in this
                    // branch.
                    var targetListInOrder = GetTargets();
                    // If every target was filtered out, the first selected toy that is itself a
                    // measurement target is used instead.
                    var target = targetListInOrder.Any() ? targetListInOrder.First().Value : SelectedToys.OfType<IMeasurementTarget>().FirstOrDefault();
                    if (target != null)
                    {
                        _setMeasurementTargetCommand = new SetMeasurementTargetCommand(this.Facade, vm.Toy, target, true);
                        await this.DoNestedCommand(_setMeasurementTargetCommand);
                    }
                }
            }

            // Runs even when nothing was deleted or retargeted.
            RequestDirtSweep();
        }

        /// <summary>
        /// Reverses the nested commands in the opposite order to Do, so the deletion is undone
        /// last.
        /// </summary>
        public override async Task Undo()
        {
            if (_setFirstActive != null)
            {
                await _setFirstActive.Undo();
            }
            if (_setMeasurementTargetCommand != null)
            {
                await _setMeasurementTargetCommand.Undo();
            }
            if (_deleteCommand != null)
            {
                await _deleteCommand.Undo();
            }
            
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            _setMeasurementTargetCommand?.Dispose();
            _deleteCommand?.Dispose();
        }
    }

}
