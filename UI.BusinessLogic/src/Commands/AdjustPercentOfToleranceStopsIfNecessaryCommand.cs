/*
 * Replaces tolerance colorizer stops that use percent-of-tolerance values with custom values, as
 * undoable nested commands. For each parent toy it waits for the wrapped view model and keeps
 * those whose colorizer `Colorizer.AvoidUsingPercentToleranceType` flags. It then builds one
 * `SetStopTypeAndStopValCommand` per `PercentOfToleranceRange` stop, keeping the stop type and
 * setting the value type to `Custom`. `Do` builds that list and runs each entry; `Undo` and `Redo`
 * replay the stored list, so they need a prior `Do`.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class AdjustPercentOfToleranceStopsIfNecessaryCommand : CommandBase
    {
        private readonly List<Toy> _parentToys;

        /// <summary>
        /// Filled only by `Do`; `Undo` and `Redo` iterate this same list rather than recomputing
        /// it.
        /// </summary>
        private List<SetStopTypeAndStopValCommand> _adjustPercentOfToleranceStops;

        public AdjustPercentOfToleranceStopsIfNecessaryCommand(IFacade facade, List<Toy> parentToys)
            : base(facade)
        {
            _parentToys = parentToys;
        }

        public override async Task Do()
        {
            // The stops are looked up afresh on each `Do`, so a toy with no flagged colorizer or
            // no matching stops adds nothing and the list may be empty.
            _adjustPercentOfToleranceStops = AdjustAnyPercentOfToleranceStops(_parentToys);
            foreach (var command in _adjustPercentOfToleranceStops)
            {
                await DoNestedCommand(command);
            }
        }

        public override async Task Undo()
        {
            foreach (var command in _adjustPercentOfToleranceStops)
            {
                await command.Undo();
            }
        }

        public override async Task Redo()
        {
            foreach (var command in _adjustPercentOfToleranceStops)
            {
                await command.Redo();
            }
        }

        public override string Description { get; set; }

        private List<SetStopTypeAndStopValCommand> AdjustAnyPercentOfToleranceStops(List<Toy> parentToys)
        {
            // A direct cast, so a wrapped view model that does not implement
            // `IProvideColorizationSettingsViewModel` throws `InvalidCastException` instead of
            // being skipped.
            return parentToys
                .Select(toy => (IProvideColorizationSettingsViewModel)Facade.WaitForToyToBeWrapped(toy))
                .Where(parentVm => Colorizer.AvoidUsingPercentToleranceType(parentVm.ToleranceSettingsBindable.Colorizer))
                .Select(GetStopsThatNeedPercentOfToleranceAdjustment)
                .SelectMany(item => item.Item2.Select(stop =>
                    new SetStopTypeAndStopValCommand(
                        Facade,
                        item.Item1.ToleranceSettingsBindable.ColorizerBindable,
                        stop.StopType,
                        StopValDataType.Custom))).ToList();
        }

        /// <summary>
        /// Pairs the view model with its matching stops so the caller can aim each new command at
        /// that view model's `ColorizerBindable`.
        /// </summary>
        private static (IProvideColorizationSettingsViewModel, List<ColorizerStop>) GetStopsThatNeedPercentOfToleranceAdjustment(IProvideColorizationSettingsViewModel toyVm)
        {
            return (toyVm, toyVm.ToleranceSettingsBindable.Colorizer.WorkingStyle.Stops.Where(stop => stop.ValType == StopValDataType.PercentOfToleranceRange).ToList());
        }
    }
}
