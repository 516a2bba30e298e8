/*
 * Sets a numeric property on a WeightToy and keeps the weight attached to _onCubby consistent.
 * After the nested property update, a weight for which IsOne reports true is deleted, and the
 * cubby's own existing weight only marks the owning toy changed. When the cubby has no weight yet,
 * one is added through Building.AddWeight. A cubby keeps at most one weight: a different weight
 * already present is logged as an error and nothing is added. Undo and Redo replay the nested
 * commands, in reverse and in forward order.
 */
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Logging;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class InsertOrUpdateWeightCommand : CommandBase
    {
        private readonly WeightToy _weightToy;
        private readonly Cubby _onCubby;
        private readonly Toy _toyToUpdate;
        private SetPropertyOrFieldCommand _updateWeightCmd;
        private readonly string _propertyToSet;
        private readonly double _newValue;
        /// <summary>
        /// Deletes the weight when IsOne reports true; it is run directly, and this command's Undo
        /// and Redo call its Undo and Redo.
        /// </summary>
        private DeleteCommand _deleteCommand;
        /// <summary>
        /// Describes deleting a newly added weight; Undo runs it and Redo reverses it.
        /// </summary>
        private DeleteCommand _deleteOnUndo;

        public override string Description { get; set; } = Strings.Update_Weight;

        public InsertOrUpdateWeightCommand(IFacade facade, WeightToy weight, Cubby onCubby, Toy toyToUpdate, string propertyToSet, double newValue)
            : base(facade)
        {
            _newValue = newValue;
            _propertyToSet = propertyToSet;
            _toyToUpdate = toyToUpdate;
            _onCubby = onCubby;
            _weightToy = weight;
        }

        public override async Task Do()
        {
            // Missing input makes Do a no-op, and Undoable is false under the same conditions.
            if (_onCubby == null || _weightToy == null || _toyToUpdate == null || _propertyToSet == null)
            {
                return;
            }
            // Only the first WeightToy child of the cubby is considered.
            var existingWeight = _onCubby
                                .GetChildren()
                                .Select(c => c.GetToy())
                                .OfType<WeightToy>()
                                .FirstOrDefault();

            // The property is set before any branch is chosen, so IsOne sees the new value.
            _updateWeightCmd = new SetPropertyOrFieldCommand(Facade, _weightToy, _propertyToSet, _newValue);
            await this.DoNestedCommand(_updateWeightCmd);

            if (_weightToy.IsOne())
            {
                _deleteCommand = new DeleteCommand(Facade, _weightToy.WhoHoldsMe);
                await _deleteCommand.Do();
            }
            else if (existingWeight == _weightToy)
            {
                _toyToUpdate.OnThingChanged();
                RequestDirtSweep();
            }
            else if (existingWeight != null)
            {
                // The property update stays applied, but no second weight is added.
                logger.Error("Trying to add more than one weighttoy to this cubby: " + _onCubby.GetToy().Name + "!!!");
                return;
            }
            else
            {
                // The new weight cubby is named after the toy with the _Weight suffix.
                var cubby = Facade.Building.AddWeight(_onCubby, _toyToUpdate.Name + Strings._Weight, _weightToy);
                _deleteOnUndo = new DeleteCommand(Facade, cubby.Yield());
                _toyToUpdate.OnThingChanged();
                RequestDirtSweep();
            }
        }

        protected override bool Undoable => _onCubby != null && _weightToy != null && _toyToUpdate != null && _propertyToSet != null;

        /// <summary>
        /// Undo runs in reverse order: restore a deleted weight, remove an added one, then revert
        /// the property.
        /// </summary>
        public override async Task Undo()
        {
            if (_deleteCommand != null)
            {
                await _deleteCommand.Undo();
            }
            if (_deleteOnUndo != null)
            {
                await _deleteOnUndo.Do();
            }
            if (_updateWeightCmd != null)
            {
                await _updateWeightCmd.Undo();
            }
            _toyToUpdate.OnThingChanged();
            RequestDirtSweep();
        }

        /// <summary>
        /// Redo runs in Do's order: reapply the property, then delete again or re-add the weight.
        /// </summary>
        public override async Task Redo()
        {
            if (_updateWeightCmd != null)
            {
                await _updateWeightCmd.Redo();
            }
            if (_deleteCommand != null)
            {
                await _deleteCommand.Redo();
            }
            if (_deleteOnUndo != null)
            {
                await _deleteOnUndo.Undo();
            }
            _toyToUpdate.OnThingChanged();
            // Unlike Do, Redo awaits both the dirt sweep and the building change queue.
            await Facade.DemandDirtSweep();
            await Facade.WaitForBuildingChangeQueueToCatchUp();
        }

        /// <summary>
        /// Disposes every nested command this instance created; fields still null are skipped.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
            _deleteCommand?.Dispose();
            _updateWeightCmd?.Dispose();
            _deleteOnUndo?.Dispose();
        }

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InsertOrUpdateWeightCommand");
    }
}
