/*
 * Sets one double member as an undoable command, then repairs the ascending order of a related
 * list of members, such as a tolerance's LowTol and HighTol. Do writes the new value and then runs
 * a nested reorder command that snapshots the list and fixes neighbours. Undo rolls back that
 * nested command first and then restores the member's own earlier value. Two factory methods build
 * the command for the high and the low tolerance of a ToleranceDouble.
 */
using GARSALIA.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class SetPropertyAndReorderCollectionCommand : UI.BusinessLogic.Base.CommandBase
    {
        private readonly double _newValue;
        private readonly IPropFieldEx _currentProperty;
        private readonly List<IPropFieldEx> _minToMax;
        private readonly object _instance;
        private ReorderIfNeededCommand _reorderIfNeeded;
        /// <summary>
        /// Read in the constructor, so it is the value before Do writes _newValue.
        /// </summary>
        private readonly double? _previousValue;
        public override string Description { get; set; }

        public SetPropertyAndReorderCollectionCommand(IFacade facade, double newValue, IPropFieldEx currentProperty, List<IPropFieldEx> minToMax, object instance) : base(facade)
        {
            _newValue = newValue;
            _currentProperty = currentProperty;
            _minToMax = minToMax;
            _instance = instance;
            _previousValue = currentProperty.GetValue(_instance) as double?;
            // The member must currently hold a boxed double and must belong to minToMax, because
            // the reorder finds it by its index in that list.
            if ((currentProperty.GetValue(_instance) is double) == false || minToMax.Contains(currentProperty) == false)
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        public override async Task Do()
        {
            _currentProperty.SetValue(_instance, _newValue);
            // The nested command is built after the write, so its snapshot already holds
            // _newValue; the returned command is kept for Undo.
            _reorderIfNeeded = await DoNestedCommand(new ReorderIfNeededCommand(Facade, _minToMax, _instance, _currentProperty));
        }

        public override async Task Undo()
        {
            // Order matters: the nested undo restores its snapshot, which sets this member back to
            // _newValue, so the original value has to be written afterwards.
            await _reorderIfNeeded.Undo();
            _currentProperty.SetValue(_instance, _previousValue);
        }

        public static SetPropertyAndReorderCollectionCommand GetSetHighTolPropertyAndReorderCommand(IFacade facade, ToleranceDouble toleranceDouble, double newVal)
        {
            var highTol = toleranceDouble.GetPropOrField("HighTol");
            var lowTol = toleranceDouble.GetPropOrField("LowTol");

            // The list runs from low to high, so a new HighTol below LowTol drags LowTol down to
            // it, and a new LowTol above HighTol pushes HighTol up.
            return new SetPropertyAndReorderCollectionCommand(facade, newVal, highTol, new List<IPropFieldEx> { lowTol, highTol }, toleranceDouble);
        }

        public static SetPropertyAndReorderCollectionCommand GetSetLowTolPropertyAndReorderCommand(IFacade facade, ToleranceDouble toleranceDouble, double newVal)
        {
            var highTol = toleranceDouble.GetPropOrField("HighTol");
            var lowTol = toleranceDouble.GetPropOrField("LowTol");

            return new SetPropertyAndReorderCollectionCommand(facade, newVal, lowTol, new List<IPropFieldEx> { lowTol, highTol }, toleranceDouble);
        }
    }
}
