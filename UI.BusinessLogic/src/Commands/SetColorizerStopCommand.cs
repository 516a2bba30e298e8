/*
 * Undoable command that sets one colorizer stop, chosen by StopType, to a new number on each given
 * toy. Do saves each stop's old value and value type, then tells ComputedHelper and requests a
 * dirt sweep if any toy had computed dependents; Undo restores both saved values from the
 * dictionaries keyed by toy.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Core;
using System.Collections.Generic;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class SetColorizerStopCommand : CommandBase
    {
        public List<Toy> Toys { get; }
        public ColorizerStopType StopType { get; }
        public double NewValue { get; }
        /// <summary>
        /// Fixed to Custom and never reassigned, this is the value type every changed stop gets in
        /// Do.
        /// </summary>
        readonly StopValDataType _valType = StopValDataType.Custom;

        readonly Dictionary<Toy, double> _previousValues = new Dictionary<Toy, double>();
        readonly Dictionary<Toy, StopValDataType> _previousValTypes = new Dictionary<Toy, StopValDataType>();

        public SetColorizerStopCommand(IFacade facade, List<Toy> toys, ColorizerStopType stopType, double newValue) : base(facade)
        {
            Toys = toys;
            StopType = stopType;
            NewValue = newValue;
        }

        public async override System.Threading.Tasks.Task Do()
        {
            _previousValues.Clear();
            _previousValTypes.Clear();
            var dirty = false;
            foreach (var toy in Toys)
            {
                var vm = toy.GetViewModel<IProvideColorizationSettingsViewModel>();
                var stop = vm.ToleranceSettingsBindable.Colorizer.GetStopFromStopType(StopType);
                // A toy whose colorizer has no stop of this type is skipped and not recorded, so
                // Undo leaves it alone too.
                if (stop != null)
                {
                    _previousValues.Add(toy, stop.Val);
                    _previousValTypes.Add(toy, stop.ValType);
                    // The stop is forced to a plain number type, and undo restores both the
                    // number and the earlier value type.
                    stop.ValType = _valType;
                    stop.Val = NewValue;
                    if (ComputedHelper.OnThingChangeToDescendants(Facade, vm))
                        dirty = true;
                }
            }
            if (dirty)
                RequestDirtSweep();
        }

        public async override System.Threading.Tasks.Task Undo()
        {
            var dirty = false;
            foreach (var kvp in _previousValues)
            {
                var vm = kvp.Key.GetViewModel<IProvideColorizationSettingsViewModel>();
                // The stop is looked up again by StopType rather than kept from Do, so Undo acts
                // on whatever stop the colorizer holds now.
                var stop = vm.ToleranceSettingsBindable.Colorizer.GetStopFromStopType(StopType);
                if (stop != null)
                {
                    stop.ValType = _previousValTypes[kvp.Key];
                    stop.Val = kvp.Value;
                    if (ComputedHelper.OnThingChangeToDescendants(Facade, vm))
                        dirty = true;
                }
            }
            // The saved values are cleared after restoring, so a second Undo without a new Do
            // changes nothing.
            _previousValues.Clear();
            _previousValTypes.Clear();
            if (dirty)
                RequestDirtSweep();
        }

        public override string Description { get; set; }
    }
}
