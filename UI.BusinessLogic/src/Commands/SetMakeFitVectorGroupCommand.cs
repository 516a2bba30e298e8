/*
 * Sets the make-vector-group option on a set of constructions and alignments as an undoable
 * command. Do stores each toy's current option and applies one new value to all of them, and Undo
 * and Redo reapply the stored or new maps through one shared routine. That routine toggles a
 * single nested deletion: if a deletion is held it is undone and dropped, otherwise every existing
 * vector group of the toys is deleted. It then writes the option per toy, raises change
 * notifications, refreshes every view model and requests a dirt sweep.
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
    using UI.BusinessLogic.Base;
    using UI.Interfaces.Data;
    using UI.Localization;
    using Strings = UI.Localization.Strings;

    public class SetMakeFitVectorGroupCommand : CommandBase
    {
        public List<Toy> Toys { get; set; }
        private readonly bool _newValue;
        /// <summary>
        /// Filled by Do and replayed by Undo; ToDictionary in Do throws if the same toy appears
        /// twice in Toys.
        /// </summary>
        private Dictionary<Toy, bool> _previousValues;
        private Dictionary<Toy, bool> _newValues;
        /// <summary>
        /// Null when no deletion is outstanding; it alternates between set and cleared on each call
        /// to the shared routine.
        /// </summary>
        private DeleteCommand _deleteVectorGroup;

        public SetMakeFitVectorGroupCommand(IFacade facade, IEnumerable<Toy> toys, bool newValue)
            : base(facade)
        {
            _newValue = newValue;
            Toys = toys.ToList();
        }

        #region Overrides

        public override async Task Do()
        {
            this._previousValues = new Dictionary<Toy, bool>();
            this._previousValues.AddRange(this.Toys.ToDictionary(t => t, t => t.GetMakeVectorGroupOption()));
            this._newValues = this.Toys.ToDictionary(t => t, t => _newValue);
            await this.ManipulateVectorGroupAndSetValues(this._newValues);
        }

        public override async Task Undo()
        {
            await this.ManipulateVectorGroupAndSetValues(this._previousValues);
        }

        public override async Task Redo()
        {
            await this.ManipulateVectorGroupAndSetValues(this._newValues);
        }

        private async Task ManipulateVectorGroupAndSetValues(Dictionary<Toy, bool> values)
        {
            // Trace: Do finds no held deletion and deletes the current groups; Undo restores them
            // and clears the field; Redo then finds none and deletes the groups present at that
            // point with a new command.
            if (this._deleteVectorGroup != null)
            {
                await this._deleteVectorGroup.Undo();
                this._deleteVectorGroup = null;
            }
            else
            {
                List<VectorGroupToy> vectorGroups =
                    this.Toys.Select(t => t.GetVectorGroup()).Where(vectorGroup => vectorGroup != null).ToList();

                if (vectorGroups.Any())
                {
                    this._deleteVectorGroup = new DeleteCommand(this.Facade, vectorGroups.Select(v => v.GetFirstHolderOfMe()), DeletionMode.DeleteAll);
                    await DoNestedCommand(this._deleteVectorGroup);
                }
            }

            foreach (var value in values)
            {
                // A false result means the caller must raise the change itself; for constructions
                // this always happens, and for alignments it depends on what
                // OnMakeVectorGroupOptionChanged returns.
                var dirtySweepRequired = SetMakeVectorGroup(value.Key, value.Value);
                if (!dirtySweepRequired)
                {
                    value.Key.OnThingChangedAutoCancel();
                }
            }

            // Need to refresh regardless of whether Thing has changed, might be ViewModel that's changing
            foreach (var toy in this.Toys)
            {
                var vm = toy.GetViewModel(Facade);
                Facade.RequestRefresh(vm);
            }

            this.RequestDirtSweep();
        }

        public override string Description { get { return Strings.Make_Vector_Group; } set { } }

        #endregion // Overrides

        /// <summary>
        /// Only Construction and Alignment are handled; any other toy type throws, and this stops
        /// the loop partway, after the vector group deletion above has already run.
        /// </summary>
        private static bool SetMakeVectorGroup(Toy toy, bool makeVectorGroup)
        {
            if (toy is Construction constToy)
            {
                constToy.Behavior.Settings.MakeVectorGroupForFit = makeVectorGroup;
                constToy.OnMakeVectorGroupOptionChanged();
                return false;
            }

            if (toy is Alignment alignmentToy)
            {
                alignmentToy.Behavior.Settings.MakeVectorGroup = makeVectorGroup;
                return alignmentToy.OnMakeVectorGroupOptionChanged();
            }

            throw new InvalidOperationException("Need to define how to set VectorGroup settings for toys of type " + toy.GetType().Name);
        }
    }
}
