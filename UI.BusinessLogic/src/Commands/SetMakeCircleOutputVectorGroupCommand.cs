/*
 * Switches one boolean on the circle behavior settings of a set of constructions, and removes or
 * keeps their output vector groups to match, as an undoable command. The caller's getter and
 * setter delegates pick which flag is switched, and another delegate finds each construction's
 * output vector group. Do records the old value of every construction it actually changes, and
 * Undo and Redo replay only those. Vector groups that lose their flag are deleted through nested
 * DeleteCommands, so undoing or redoing this command means undoing or redoing those deletions in a
 * matching order.
 */
namespace UI.BusinessLogic.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using GARSALIA.Core;
    using GARSALIA.Data.Framework;
    using GARSALIA.Data.Metrology;
    using GARSALIA.Data.Metrology.Constructions;
    using UI.BusinessLogic.Base;
    using UI.BusinessLogic.Bindables;
    using UI.BusinessLogic.ViewModels.Toys;
    using UI.Interfaces.Data;
    using UI.Localization;

    public class SetMakeCircleOutputVectorGroupCommand : CommandBase
    {
        #region Members

        private readonly bool _newValue;
        /// <summary>
        /// Holds only the constructions whose value Do changed, mapped to their value before the
        /// change; Undo and Redo loop over these keys, so constructions skipped in Do are never
        /// touched later.
        /// </summary>
        private readonly Dictionary<Construction, bool> _previousValues = new Dictionary<Construction, bool>();
        private readonly Func<CircleBehaviorSettings, bool> _getCurrentValueFunc;
        /// <summary>
        /// The getter and setter above must read and write the same flag, or the equality check in
        /// Do and the values recorded here stop matching.
        /// </summary>
        private readonly Action<bool, CircleBehaviorSettings> _actionToSetProperty;
        private readonly Func<Construction, VectorGroupToy> _getouputVectorGroupFunc;
        private readonly Func<string> _descriptionFunc;
        /// <summary>
        /// Holds the deletion of groups switched off in Do; Undo reverses it and Redo reapplies it.
        /// </summary>
        private DeleteCommand _vectorGroupsDeletedInDoCommand;
        /// <summary>
        /// Holds the deletion of groups switched off by Undo (those whose old value was false);
        /// Redo reverses it to bring them back.
        /// </summary>
        private DeleteCommand _vectorGroupsDeletedInUndoCommand;
        #endregion // Members

        #region Properties

        public List<Construction> Constructions { get; set; }

        #endregion // Properties

        public SetMakeCircleOutputVectorGroupCommand(IFacade facade, IEnumerable<Construction> constructions, bool newValue,
            Func<CircleBehaviorSettings, bool> getCurrentValueFunc, Action<bool, CircleBehaviorSettings> actionToSetProperty,
            Func<Construction, VectorGroupToy> getOutputVectorGroupFunc, Func<string> descriptionFunc)
            : base(facade)
        {
            this.Constructions = constructions.ToList();
            _newValue = newValue;
            _getCurrentValueFunc = getCurrentValueFunc;
            _actionToSetProperty = actionToSetProperty;
            _getouputVectorGroupFunc = getOutputVectorGroupFunc;
            _descriptionFunc = descriptionFunc;
        }

        #region Overrides

        /// <inheritdoc />
        public override async Task Do()
        {
            List<VectorGroupToy> vectorGroupsDeletedInDo = new List<VectorGroupToy>();

            foreach (Construction construction in this.Constructions)
            {
                // Constructions whose actual behavior is not a CircleBehavior, or has no typed
                // settings, are left out and not recorded.
                var constructionBehavior = construction.GetActualBehavior() as CircleBehavior;
                CircleBehaviorSettings circleSettings = constructionBehavior?.TypedSettings;
                if (circleSettings == null)
                {
                    continue;
                }

                var currentValue = _getCurrentValueFunc(circleSettings);
                // Skipping here keeps unchanged constructions out of the record; it also means a
                // construction listed twice is skipped the second time, because its flag already
                // equals the new value, so the Add below sees no duplicate key.
                if (currentValue == _newValue)
                {
                    continue;
                }

                _previousValues.Add(construction, currentValue);

                // Returns the output group only when the flag goes to false, so only groups being
                // switched off are collected for deletion.
                var vectorGroupDeletedInDo = this.SetMakeVectorGroup(_newValue, circleSettings, construction);
                if (vectorGroupDeletedInDo != null)
                {
                    vectorGroupsDeletedInDo.Add(vectorGroupDeletedInDo);
                }

                if (_newValue)
                {
                    construction.OnThingChangedAutoCancel();
                }
            }

            if (vectorGroupsDeletedInDo.Any())
            {
                // The delete targets each group's first holder, and all groups go into one nested
                // command so that a single Undo or Redo restores or removes them together.
                this._vectorGroupsDeletedInDoCommand = new DeleteCommand(this.Facade, vectorGroupsDeletedInDo.Select(vg => vg.GetFirstHolderOfMe()), DeletionMode.DeleteAll);
                await DoNestedCommand(this._vectorGroupsDeletedInDoCommand);
            }

            if (_newValue)
            {
                await this.Facade.DemandDirtSweep();
            }

            // This loop covers every construction, including those skipped above, and sets up a
            // fresh settings object and bindables on each output group's view model once that
            // group is wrapped.
            foreach (var construction in this.Constructions)
            {
                var vectorGroup = _getouputVectorGroupFunc(construction);
                Facade.OnToyWrapped(vectorGroup, toyVm =>
                {
                    var vgVm = (VectorGroupToyViewModel)toyVm;
                    vgVm.VectorGroupSettings = new VectorGroupSettings();
                    vgVm.VectorGroupBindable = new VectorGroupBindable(this.Facade, vgVm);
                    vgVm.ToleranceSettingsBindable = new ToleranceSettingsBindable(this.Facade, vgVm, () => vgVm);
                });
            }
        }

        /// <inheritdoc />
        public override async Task Undo()
        {
            // The groups deleted in Do are restored before the flags are set back.
            if (this._vectorGroupsDeletedInDoCommand != null)
            {
                await this._vectorGroupsDeletedInDoCommand.Undo();
            }

            List<VectorGroupToy> vectorGroupsDeletedInUndo = new List<VectorGroupToy>();

            foreach (var previousValueKvp in this._previousValues)
            {
                var construction = previousValueKvp.Key;
                var circleSettings = (construction.GetActualBehavior() as CircleBehavior)?.TypedSettings;
                if (circleSettings == null)
                {
                    continue;
                }

                bool previousValue = previousValueKvp.Value;
                // An old value of false switches the flag off again, and the returned group is
                // queued for deletion; an old value of true returns null and queues nothing.
                var vectorGroupDeletedInUndo = this.SetMakeVectorGroup(previousValue, circleSettings, construction);
                if (vectorGroupDeletedInUndo != null)
                {
                    vectorGroupsDeletedInUndo.Add(vectorGroupDeletedInUndo);
                }

                if (previousValue)
                {
                    construction.OnThingChangedAutoCancel();
                }
                else
                {
                    // A construction that ends up with the flag off has its view model refreshed,
                    // because no change notification is raised for it.
                    this.Facade.RequestRefresh(this.Facade.ViewModelForToy(construction));
                }
            }

            if (vectorGroupsDeletedInUndo.Any())
            {
                // A new command is created on each Undo, replacing the one stored before, so Redo
                // always reverses the most recent Undo deletion.
                this._vectorGroupsDeletedInUndoCommand = new DeleteCommand(this.Facade, vectorGroupsDeletedInUndo.Select(vg => vg.GetFirstHolderOfMe()), DeletionMode.DeleteAll);
                await DoNestedCommand(this._vectorGroupsDeletedInUndoCommand);
            }

            this.RequestDirtSweep();
        }

        public override async Task Redo()
        {
            // Redo first deletes the Do groups again, then restores the groups that Undo deleted,
            // and only then sets the flags back to the new value.
            if (this._vectorGroupsDeletedInDoCommand != null)
            {
                await this._vectorGroupsDeletedInDoCommand.Redo();
            }

            if (this._vectorGroupsDeletedInUndoCommand != null)
            {
                await this._vectorGroupsDeletedInUndoCommand.Undo();
            }

            foreach (var previousValueKvp in this._previousValues)
            {
                var construction = previousValueKvp.Key;
                var circleSettings = (construction.GetActualBehavior() as CircleBehavior)?.TypedSettings;
                if (circleSettings == null)
                {
                    continue;
                }

                this.SetMakeVectorGroup(this._newValue, circleSettings, construction);
                if (this._newValue)
                {
                    construction.OnThingChangedAutoCancel();
                }
                else
                {
                    this.Facade.RequestRefresh(this.Facade.ViewModelForToy(construction));
                }

                // A dirt sweep is requested once for each recorded construction, not once after
                // the loop.
                this.RequestDirtSweep();
            }
        }

        /// <summary>
        /// The text comes from the delegate on every read, and the setter ignores what is assigned.
        /// </summary>
        public override string Description { get { return this._descriptionFunc(); } set { } }

        #endregion // Overrides

        /// <summary>
        /// Applies the value through the caller's setter; when the value is false it returns the
        /// construction's output group for the caller to delete, and when it is true it returns
        /// null.
        /// </summary>
        private VectorGroupToy SetMakeVectorGroup(bool makeVectorGroup, CircleBehaviorSettings circleSettings, Construction construction)
        {
            _actionToSetProperty(makeVectorGroup, circleSettings);

            if (makeVectorGroup == false)
            {
                return _getouputVectorGroupFunc(construction);
            }

            return null;
        }
    }
}
