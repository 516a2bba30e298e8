/*
 * Applies one new tolerance to every tolerance holder in a list and keeps enough state to put the
 * old tolerances back. Do can first run a reorder command when the new high or low limit differs
 * from the current limits. It then writes the tolerance to each toy whose value actually changes
 * and records a copy of the prior value. For toys whose view model supports colorization settings
 * it runs a nested stop-adjustment command, and it flags descendants for recomputation. Undo
 * restores the recorded values and then undoes the stop adjustments; each path requests at most
 * one dirt sweep, at its end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Backplane;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class SetMaxErrorOutOfToleranceCommand : CommandBase
    {
        /// <summary>
        /// Holders edited by this command; each reads the tolerance from its own toy and writes it
        /// back there.
        /// </summary>
        public List<EditToleranceHelper> EditToleranceHelpers { get; }

        /// <summary>
        /// Copies of the tolerances as they were before Do, keyed by holder; only holders whose
        /// value differed from the new one get an entry, so Undo touches only those.
        /// </summary>
        private readonly Dictionary<EditToleranceHelper, ToleranceDouble> _previousValues = new Dictionary<EditToleranceHelper, ToleranceDouble>();

        /// <summary>
        /// Nested stop-adjustment commands run during Do; Undo undoes them only after every
        /// tolerance has been restored.
        /// </summary>
        private readonly List<AdjustPercentOfToleranceStopsIfNecessaryCommand> _toleranceAdjustmentCommands = new List<AdjustPercentOfToleranceStopsIfNecessaryCommand>();

        private readonly ToleranceDouble _newValue;
        private readonly bool _reorderIfNeeded;
        /// <summary>
        /// Becomes true once at least one holder is actually changed; a Do in which every holder
        /// already matches leaves the command non-undoable.
        /// </summary>
        private bool _canUndo;

        private ReorderIfNeededCommand _reorderCommand;

        public SetMaxErrorOutOfToleranceCommand(IFacade facade, List<EditToleranceHelper> editToleranceHelpers, ToleranceDouble newValue, bool reorderIfNeeded = true) : base(facade)
        {
            EditToleranceHelpers = editToleranceHelpers;
            _newValue = newValue;
            _reorderIfNeeded = reorderIfNeeded;
        }

        public SetMaxErrorOutOfToleranceCommand(IFacade facade, EditToleranceHelper editToleranceHelper, ToleranceDouble toleranceDouble, bool reorderIfNeeded = true) : this(facade, editToleranceHelper.YieldList(), toleranceDouble, reorderIfNeeded)
        {
        }

        /// <summary>
        /// Returns null for an acceptable value and a localized error message for a negative one;
        /// NaN also passes, because its comparison with zero is false.
        /// </summary>
        public static string ValidChange(double value)
        {
            if (!(value < 0)) return null;
            return Localization.Strings.Error_tolerance_must_be_non_negative_;
        }

        public override async Task Do()
        {
            var needSweep = false;
            _previousValues.Clear();

            // ToDictionary throws if the same holder appears twice in the list; tolerances are
            // read here once, before any reorder or edit runs.
            var toyTolerances = EditToleranceHelpers.ToDictionary(eth => eth, eth => eth.GetTolerance);

            if (_reorderIfNeeded)
            {
                var tols = toyTolerances.Select(t => t.Value).ToList();
                var maxHigh = tols.Define(tol => tol.HighTol);
                var minLow = tols.Define(tol => tol.LowTol);
        
                // The 1e-14 margin keeps values that differ only by rounding from counting as a
                // change, so they do not trigger a reorder.
                var decreaseHighTolerance = !maxHigh.IsEqualWithinTolerance(_newValue.HighTol, 0.00000000000001);
                var increaseLowTolerance = !minLow.IsEqualWithinTolerance(_newValue.LowTol, 0.00000000000001);
                
                var lowTolFieldOrProperty = _newValue.GetPropOrField("LowTol");
                var highTolFieldOrProperty = _newValue.GetPropOrField("HighTol");
                // The high limit is tested first, so when both limits differ the reorder command
                // is told that the high field is the one being edited.
                if (decreaseHighTolerance)
                {
                    _reorderCommand = new ReorderIfNeededCommand(Facade, new List<IPropFieldEx> { lowTolFieldOrProperty, highTolFieldOrProperty }, _newValue, highTolFieldOrProperty);
                }
                else if (increaseLowTolerance)
                {
                    _reorderCommand = new ReorderIfNeededCommand(Facade, new List<IPropFieldEx> { lowTolFieldOrProperty, highTolFieldOrProperty }, _newValue, lowTolFieldOrProperty);
                }

                // When neither limit changed no reorder command is created and this step is
                // skipped.
                if (_reorderCommand != null)
                {
                    await _reorderCommand.Do();
                }
            }



            foreach (var item in toyTolerances)
            {
                var toy = item.Key.Toy;

                // The copy is taken before SetToleranceOnToy, so the write below does not alter
                // the recorded value.
                var origValue = item.Value.MakeCopy();

                // Holders that already equal the new tolerance are skipped entirely: nothing is
                // recorded, written or recomputed for them.
                if (Equals(origValue, _newValue)) continue;

                _previousValues.Add(item.Key, origValue);
                _canUndo = true;
                item.Key.SetToleranceOnToy(toy, _newValue);

                // Only toys whose wrapped view model supports colorization settings get a
                // stop-adjustment command; it runs as a nested command and is kept for Undo.
                var toyVM = Facade.WaitForToyToBeWrapped(toy) as IProvideColorizationSettingsViewModel;
                if (toyVM != null)
                {
                    var tolCmd = new AdjustPercentOfToleranceStopsIfNecessaryCommand(Facade, toy.YieldList());
                    await DoNestedCommand(tolCmd);
                    _toleranceAdjustmentCommands.Add(tolCmd);
                }

                Facade.Building.OnToyCosmeticChange(toy);
                var iToyVM = Facade.WaitForToyToBeWrapped(toy);
                // Descendant notification reports whether a sweep is needed; the flag gathers that
                // across all toys so that one sweep is requested after the loop.
                if (ComputedHelper.OnThingChangeToDescendants(Facade, iToyVM))
                {
                    needSweep = true;
                }
            }

            if (needSweep)
            {
                RequestDirtSweep();
            }
        }

        protected override bool Undoable => _canUndo;

        public override async Task Undo()
        {
            var needSweep = false;
            foreach (var item in _previousValues)
            {
                var toy = item.Key.Toy;

                var value = item.Value;
                // A null recorded value is handled by switching off both the high and low limits
                // on a copy of the current tolerance, rather than by restoring a value.
                if (value == null)
                {
                    var origValue = item.Key.GetTolerance.MakeCopy();
                    origValue.UseHigh = false;
                    origValue.UseLow = false;
                    item.Key.SetToleranceOnToy(toy, origValue);
                }
                else
                {
                    item.Key.SetToleranceOnToy(toy, value);
                }

                Facade.Building.OnToyCosmeticChange(toy);
                var iToyVM = (IHaveLinearToleranceValue)Facade.WaitForToyToBeWrapped(toy);
                if (ComputedHelper.OnThingChangeToDescendants(Facade, iToyVM))
                {
                    needSweep = true;
                }
            }

            foreach (var command in _toleranceAdjustmentCommands)
            {
                await command.Undo();
            }

            if (needSweep)
            {
                RequestDirtSweep();
            }
        }

        /// <summary>
        /// The setter ignores assignments, so the text is always the localized set-tolerance
        /// string.
        /// </summary>
        public override string Description
        {
            get => Localization.Strings.SetTolerance;
            set { }
        }
    }
}
