/*
 * Undoable command that sets the high and low percent-of-tolerance values of the colorizer on each
 * given toy. Do records each toy's old pair before writing, then lets ComputedHelper mark computed
 * dependents changed; Undo writes the recorded pairs back the same way. Either one requests a dirt
 * sweep only when some toy had computed dependents.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Core;
using System.Collections.Generic;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using System;

namespace UI.BusinessLogic.Commands
{
    public class SetColorizerPercentOfToleranceCommand : CommandBase
    {
        private readonly List<Toy> _toys;
        private readonly double _percentOfHighTolerance;
        private readonly double _percentOfLowTolerance;

        readonly Dictionary<Toy, (double percentOfHighTolerance, double percentOfLowTolerance)> _previousValues = new Dictionary<Toy, (double percentOfHighTolerance, double percentOfLowTolerance)>();

        public SetColorizerPercentOfToleranceCommand(IFacade facade, List<Toy> toys, double percentOfHighTolerance, double percentOfLowTolerance) : base(facade)
        {
            _toys = toys;
            // Both percents are stored as magnitudes, so passing -20 stores 20.
            _percentOfHighTolerance = Math.Abs(percentOfHighTolerance);
            _percentOfLowTolerance = Math.Abs(percentOfLowTolerance);
        }

        public async override System.Threading.Tasks.Task Do()
        {
            // Clearing first lets Do run again without Add throwing on a toy already recorded; a
            // toy listed twice in _toys still throws.
            _previousValues.Clear();
            var dirty = false;
            foreach (var toy in _toys)
            {
                var vm = toy.GetViewModel<IProvideColorizationSettingsViewModel>();
                var colorizer = vm.ToleranceSettingsBindable.Colorizer;
                _previousValues.Add(toy, (colorizer.PercentOfHighTolerance, colorizer.PercentOfLowTolerance));
                colorizer.PercentOfLowTolerance = _percentOfLowTolerance;
                colorizer.PercentOfHighTolerance = _percentOfHighTolerance;
                if (ComputedHelper.OnThingChangeToDescendants(Facade, vm))
                    dirty = true;
            }
            if (dirty)
                RequestDirtSweep();
        }

        public async override System.Threading.Tasks.Task Undo()
        {
            var dirty = false;
            // Undo walks only the recorded toys, so it changes nothing if Do never ran.
            foreach (var kvp in _previousValues)
            {
                var vm = kvp.Key.GetViewModel<IProvideColorizationSettingsViewModel>();
                var colorizer = vm.ToleranceSettingsBindable.Colorizer;
                colorizer.PercentOfLowTolerance = kvp.Value.percentOfLowTolerance;
                colorizer.PercentOfHighTolerance = kvp.Value.percentOfHighTolerance;
                if (ComputedHelper.OnThingChangeToDescendants(Facade, vm))
                    dirty = true;
            }
            if (dirty)
                RequestDirtSweep();
        }

        public override string Description { get; set; }
    }
}
