/*
 * Sets one double member, on an object reached through a toy's view model, as an undoable command,
 * then repairs the ascending order of a related list of members. The object is never stored: each
 * access waits for the toy's wrapped view model and applies the supplied delegate to it. Do writes
 * the new value, runs a fresh ReorderValuesHelper on that object and calls the optional refresh
 * action. Undo restores the helper's snapshot and then writes back the earlier value.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class SetViewModelPropertyAndReorderCollectionCommand : UI.BusinessLogic.Base.CommandBase
    {
        private readonly double _newValue;
        private readonly IPropFieldEx _propField;
        private readonly Toy _toyReferenceToFindCurrentInstanceHoldingProperty;
        private readonly Func<IToyViewModel, object> _getInstanceContainingPropOrField;
        private readonly List<IPropFieldEx> _minToMax;
        /// <summary>
        /// Overwritten on every SetValueReturningCurrentInstance call, so after Undo it holds the
        /// value that was undone.
        /// </summary>
        private double? _previousValue;
        private ReorderValuesHelper _reorderValuesHelper;
        public override string Description { get; set; }
        public Action ExtraRefreshAction { get; set; }

        public SetViewModelPropertyAndReorderCollectionCommand(IFacade facade, IPropFieldEx currentProperty, Toy toyReferenceToFindCurrentInstanceHoldingProperty, Func<IToyViewModel, object> getInstanceContainingPropOrField, List<IPropFieldEx> minToMax, double newValue)
            : base(facade)
        {
            _newValue = newValue;
            _propField = currentProperty;
            _toyReferenceToFindCurrentInstanceHoldingProperty = toyReferenceToFindCurrentInstanceHoldingProperty;
            _getInstanceContainingPropOrField = getInstanceContainingPropOrField;
            _minToMax = minToMax;
        }
        private object SetValueReturningCurrentInstance(double? newValue)
        {

            var instance = CurrentInstanceContainingPropField;
            // Recording the previous value here means each write remembers what it replaced.
            _previousValue = _propField.GetValue(instance) as double?;
            _propField.SetValue(instance, newValue);
            return instance;
        }

        /// <summary>
        /// Resolved anew on each access, so Do and Undo act on whatever object the toy's current
        /// view model yields at that moment.
        /// </summary>
        private object CurrentInstanceContainingPropField
        {
            get
            {
                var currentViewModelTiedToToy = Facade.WaitForToyToBeWrapped(_toyReferenceToFindCurrentInstanceHoldingProperty);
                return _getInstanceContainingPropOrField(currentViewModelTiedToToy);
            }
        }

        public override async Task Do()
        {
            var instance = SetValueReturningCurrentInstance(_newValue);
            // Created after the write, so its snapshot holds _newValue for this member; the
            // default modifier of 1 copies values exactly.
            _reorderValuesHelper = new ReorderValuesHelper(_minToMax, _propField);
            _reorderValuesHelper.ReorderIfNeeded(instance);
            // Runs only after Do; Undo does not call it.
            ExtraRefreshAction?.Invoke();
        }

        public override async Task Undo()
        {
            // The helper's restore sets this member back to _newValue as well, so the earlier
            // value must be written afterwards.
            _reorderValuesHelper.UndoReorder(CurrentInstanceContainingPropField);
            SetValueReturningCurrentInstance(_previousValue);
        }

        public static List<IPropFieldEx> GetToleranceDoubleRangeInfo(ToleranceDouble toleranceDouble)
        {
            // Ordered low to high, matching the minToMax list the command expects.
            return new List<IPropFieldEx>()
            {
                toleranceDouble.GetPropOrField("LowTol"),
                toleranceDouble.GetPropOrField("HighTol")
            };
        }
    }
}
