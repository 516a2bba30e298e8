/*
 * Gives every construction in a list the same new nominal as one undoable step. Do records each
 * construction's old nominal in _prevNominal and sets the new one. It also runs nested commands: a
 * rename of the nominal when the setter reports a first holder, and a behavior bake for
 * constructions with an AutoFeatureBehavior. Undo undoes the nested commands before restoring the
 * recorded nominals, while Redo sets the new nominal again before redoing them. Each path ends by
 * requesting a dirt sweep and waiting for the building change queue.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Sets the nominal for the given constructions.
    /// </summary>
    public class SetNominalCommand : CommandBase
    {
        public sealed override string Description
        {
            get => Strings.Set_Nominal;
            set
            {
            }
        }

        private readonly PhysicalToy _newNominal;

        private readonly IEnumerable<Construction> _constructions;

        /// <summary>
        /// Keyed by construction, filled in Do and read back in Undo; a construction listed twice
        /// makes Dictionary.Add throw.
        /// </summary>
        private readonly Dictionary<Toy, PhysicalToy> _prevNominal = new Dictionary<Toy, PhysicalToy>();

        /// <summary>
        /// The constructor
        /// </summary>
        public SetNominalCommand(IFacade facade, IEnumerable<Construction> constructions, PhysicalToy newNominal)
            : base(facade)
        {
            _constructions = constructions;
            _newNominal = newNominal;
        }

        public override async Task Do()
        {
            foreach (var constr in _constructions)
            {
                _prevNominal.Add(constr, constr.GetNominal());
                // false is returned if the model is already remembering this cubby.
                if (SetNominal(constr, _newNominal).AmIFirstHolderOfToy())
                {
                    // It's our first time - rename, and remember as undoable
                    var newName = string.Format(UI.Localization.Strings._0__Nominal, constr.Name);
                    // Run as a nested command so that Undo and Redo replay the rename together
                    // with the nominal change.
                    var renameCmd = new RenameToyCommand(this.Facade, _newNominal, newName, false, true);
                    await DoNestedCommand(renameCmd);
                }
                if (constr.Behavior is AutoFeatureBehavior)
                {
                    // Only auto-feature constructions get a default behavior built from the new
                    // nominal, baked in as a nested command so it is undone with the rest.
                    var behavior = MetrologyBuilding.MakeDefaultConstructionBehaviorFromPhysicalToy(_newNominal);
                    var bakeCmd = new BakeBehaviorCommand(Facade, constr, behavior);
                    await DoNestedCommand(bakeCmd);
                }
            }
            RequestDirtSweep();
            await Facade.WaitForBuildingChangeQueueToCatchUp();
        }

        public override async Task Undo()
        {
            _nestedCommands.Reverse();
            foreach (var cmd in _nestedCommands)
                await cmd.Undo();

            foreach (var constr in _constructions)
            {
                SetNominal(constr, _prevNominal[constr]);
            }

            RequestDirtSweep();
            await Facade.WaitForBuildingChangeQueueToCatchUp();
        }

        public override async Task Redo()
        {
            foreach (var constr in _constructions)
            {
                SetNominal(constr, _newNominal);
            }
            _nestedCommands.Reverse();
            foreach (var cmd in _nestedCommands)
                await cmd.Redo();

            RequestDirtSweep();
            await Facade.WaitForBuildingChangeQueueToCatchUp();
        }

        /// <summary>
        /// Remove the constr from the nominal it's holding, and fire the did change event on the constr. Holds the new nominal.
        /// </summary>
        /// <param name="constr"></param>
        /// <param name="nominal"></param>
        /// <returns>the previous holder of the new nominal.</returns>
        private static Cubby SetNominal(Construction constr, PhysicalToy nominal)
        {
            // Sets the nominal, then raises the construction's change notification; the returned
            // cubby is what Do tests to decide on the rename.
            var ret = constr.SetNominal(nominal);
            constr.OnThingChangedAutoCancel();
            return ret;
        }

    }
}
