/*
 * Undoable command that sets the high and low warning offsets of the colorizer on each given toy.
 * Do records each toy's old pair, writes the new ones and calls ComputedHelper; Undo writes the
 * saved pairs back the same way. A dirt sweep is requested only when some toy had computed
 * dependents.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Core;
using System.Collections.Generic;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using System;

namespace UI.BusinessLogic.Commands
{
    public class SetColorizerWarningOffsetCommand : CommandBase
    {
        private readonly List<Toy> _toys;
        private readonly double _highWarningOffset;
        private readonly double _lowWarningOffset;

        readonly Dictionary<Toy, (double warningOffsetHigh, double warningOffsetLow)> _previousValues = new Dictionary<Toy, (double warningOffsetHigh, double warningOffsetLow)>();

        public SetColorizerWarningOffsetCommand(IFacade facade, List<Toy> toys, double highWarningOffset, double lowWarningOffset) : base(facade)
        {
            _toys = toys;
            _highWarningOffset = Math.Abs(highWarningOffset);
            // Offsets are stored as magnitudes, so -0.05 becomes 0.05.
            _lowWarningOffset = Math.Abs(lowWarningOffset);
        }

        public async override System.Threading.Tasks.Task Do()
        {
            // Clearing lets a later Do start a fresh record; a toy listed twice in _toys makes Add
            // throw.
            _previousValues.Clear();
            var dirty = false;
            foreach (var toy in _toys)
            {
                var vm = toy.GetViewModel<IProvideColorizationSettingsViewModel>();
                var colorizer = vm.ToleranceSettingsBindable.Colorizer;
                _previousValues.Add(toy, (colorizer.HighWarningOffset, colorizer.LowWarningOffset));
                colorizer.LowWarningOffset = _lowWarningOffset;
                colorizer.HighWarningOffset = _highWarningOffset;
                // A single toy with computed dependents is enough to set dirty.
                if (ComputedHelper.OnThingChangeToDescendants(Facade, vm))
                    dirty = true;
            }
            if (dirty)
                RequestDirtSweep();
        }

        public async override System.Threading.Tasks.Task Undo()
        {
            var dirty = false;
            // Only toys recorded by the last Do are restored.
            foreach (var kvp in _previousValues)
            {
                var vm = kvp.Key.GetViewModel<IProvideColorizationSettingsViewModel>();
                var colorizer = vm.ToleranceSettingsBindable.Colorizer;
                colorizer.LowWarningOffset = kvp.Value.warningOffsetLow;
                colorizer.HighWarningOffset = kvp.Value.warningOffsetHigh;
                if (ComputedHelper.OnThingChangeToDescendants(Facade, vm))
                    dirty = true;
            }
            if (dirty)
                RequestDirtSweep();
        }

        public override string Description { get; set; }
    }
}
