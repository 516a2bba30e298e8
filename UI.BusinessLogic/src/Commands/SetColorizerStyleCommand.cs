/*
 * Undoable command that switches the colorizer style on a list of parent toys and then runs a
 * nested command that adjusts percent-of-tolerance stops when needed. Do and Redo wait for each
 * toy's view model, set the style, rebuild the stops with UpdateStops, run or redo the nested
 * command, and request a refresh of each settings provider. Undo goes in reverse: it undoes the
 * nested command first, then puts back the saved styles.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class SetColorizerStyleCommand : CommandBase
    {
        public List<Toy> ParentToys { get; }
        public ColorizerStyleType NewStyleType { get; }

        readonly Dictionary<Toy, ColorizerStyleType> _previousStyles = new Dictionary<Toy, ColorizerStyleType>();
        /// <summary>
        /// Created in Do and reused by Undo and Redo, so those two expect Do to have run.
        /// </summary>
        private AdjustPercentOfToleranceStopsIfNecessaryCommand _adjustPercentOfToleranceStopsIfNecessary;

        public SetColorizerStyleCommand(IFacade facade, List<Toy> parents, ColorizerStyleType newStyleType) : base(facade)
        {
            ParentToys = parents;
            NewStyleType = newStyleType;
        }

        public async override System.Threading.Tasks.Task Do()
        {
            if (ParentToys == null)
                throw new InvalidOperationException("Parent can't be null!");

            var parentsToysAndToyVms = new Dictionary<Toy, IProvideColorizationSettingsViewModel>();
            foreach (var parent in ParentToys)
            {
                // A view model of another type throws InvalidCastException at this cast, and a
                // null one is caught below; all view models are gathered before any style changes,
                // so a failure here leaves every toy as it was.
                var parentVm = (IProvideColorizationSettingsViewModel)Facade.WaitForToyToBeWrapped(parent);
                if (parentVm == null)
                    throw new InvalidOperationException("Should be able to cast toy's Vm to IProvideColorizationSettingsViewModel!");
                parentsToysAndToyVms.Add(parent, parentVm);
            }
            foreach (var parentToyAndToyVm in parentsToysAndToyVms)
            {
                var parentToy = parentToyAndToyVm.Key;
                var parentTyVm = parentToyAndToyVm.Value;
                // The old style is saved per toy before the switch so Undo can restore each one.
                _previousStyles.Add(parentToy, parentTyVm.ToleranceSettingsBindable.Colorizer.CurrentStyleType);

                parentTyVm.ToleranceSettingsBindable.Colorizer.CurrentStyleType = NewStyleType;
                parentTyVm.ToleranceSettingsBindable.Colorizer.UpdateStops();
            }
            // The adjustment runs only after every toy has the new style and rebuilt stops.
            _adjustPercentOfToleranceStopsIfNecessary = new AdjustPercentOfToleranceStopsIfNecessaryCommand(Facade, parentsToysAndToyVms.Select(i => i.Key).ToList());
            await DoNestedCommand(_adjustPercentOfToleranceStopsIfNecessary);
            parentsToysAndToyVms.Select(i => i.Value).ToList().ForEach(toyVm =>
            {
                Facade.RequestRefresh(toyVm.ToleranceSettingsBindable.SettingsProvider);
            });
        }

        public async override System.Threading.Tasks.Task Undo()
        {
            // The nested adjustment is undone before the styles are restored, the reverse of the
            // order in Do.
            await _adjustPercentOfToleranceStopsIfNecessary.Undo();

            foreach (var parentAndPrevStyle in _previousStyles)
            {
                var parentToyVm = parentAndPrevStyle.Key.GetViewModel<IProvideColorizationSettingsViewModel>();
                parentToyVm.ToleranceSettingsBindable.Colorizer.CurrentStyleType = parentAndPrevStyle.Value;
                parentToyVm.ToleranceSettingsBindable.Colorizer.UpdateStops();
                Facade.RequestRefresh(parentToyVm.ToleranceSettingsBindable.SettingsProvider);
            }
        }

        public async override System.Threading.Tasks.Task Redo()
        {
            var parentToyVms = new List<IProvideColorizationSettingsViewModel>();
            // Redo waits for the view models again instead of reusing those from Do, and sets the
            // style on them before redoing the nested command, keeping Do's order.
            foreach (var parent in ParentToys)
            {
                var parentVm = (IProvideColorizationSettingsViewModel)Facade.WaitForToyToBeWrapped(parent);
                if (parentVm == null)
                    throw new InvalidOperationException("Should be able to cast toy's Vm to IProvideColorizationSettingsViewModel!");
                parentToyVms.Add(parentVm);
                parentVm.ToleranceSettingsBindable.Colorizer.CurrentStyleType = NewStyleType;
                parentVm.ToleranceSettingsBindable.Colorizer.UpdateStops();
            }
            await _adjustPercentOfToleranceStopsIfNecessary.Redo();
            parentToyVms.ForEach(toyVm =>
            {
                Facade.RequestRefresh(toyVm.ToleranceSettingsBindable.SettingsProvider);
            });
        }

        public override string Description { get; set; }
    }
}
