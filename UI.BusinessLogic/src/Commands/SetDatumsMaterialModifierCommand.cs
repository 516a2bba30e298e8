/*
 * Sets one material modifier on the datum geometry of several GDT checks as a single undoable
 * step. The outer command creates one single-check command per check toy, runs each as a nested
 * command and then refreshes the GDT bucket. Each single-check command first strips the existing
 * material modifiers from its datum bucket through a nested removal command. It then attaches a
 * new modifier toy to every geometry-construction cubby in that bucket. Undo depends on Do having
 * run, because the per-check commands and the removal command are only created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.BusinessLogic.Base;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetDatumsMaterialModifierCommand : GDTCommandBase
    {
        public override string Description { get; set; } = Strings.Add_Material_Modifier;

        private readonly PrescribedChild _datumBucket;
        private List<SetSingleDatumsMaterialModifierCommand> _commands;
        private readonly GDTMatMod _newModifier;

        public SetDatumsMaterialModifierCommand(
            IFacade facade,
            GDTMatMod newModifier,
            PrescribedChild datumBucket,
            IList<GDTCheckToy> checkToys ) :
            base( facade, checkToys )
        {
            _datumBucket = datumBucket;
            _newModifier = newModifier;
        }

        /// <summary>
        /// The per-check commands are rebuilt on every Do from the current CheckToys, so a redo
        /// starts from fresh removal state.
        /// </summary>
        public override async Task Do()
        {
            _commands =
                CheckToys
                    .Select<GDTCheckToy, SetSingleDatumsMaterialModifierCommand>(
                        c =>
                        {
                            return new SetSingleDatumsMaterialModifierCommand(
                                Facade,
                                _newModifier,
                                _datumBucket,
                                c );
                        } )
                    .ToList();

            foreach ( var command in _commands )
            {
                await DoNestedCommand( command );
            }
            await UpdateGDTBucket();
        }

        /// <summary>
        /// Undoes the per-check commands in the order they were run, not reversed. Do must have run
        /// first, since _commands is only assigned there.
        /// </summary>
        public override async Task Undo()
        {
            foreach ( var command in _commands )
            {
                await command.Undo();
            }
            await UpdateGDTBucket();
        }
    }

    internal class SetSingleDatumsMaterialModifierCommand :
        CommandBase
    {
        public override string Description { get; set; }

        private readonly PrescribedChild _datumBucket;
        private RemoveMaterialModifiersFromDatumBucketCommand _removeMatModsFromDatumBucket;

        private GDTMatMod NewModifier { get; }

        public GDTCheckToy CheckToy { get; }

        /// <summary>
        /// Looked up on each access rather than cached, through the check's prescribed child at the
        /// index given by the enum value.
        /// </summary>
        private Cubby DatumBucket => CheckToy.GetPrescribedChildOrAdd( (int)_datumBucket );

        public SetSingleDatumsMaterialModifierCommand(
            IFacade facade,
            GDTMatMod newModifier,
            PrescribedChild datumBucket,
            GDTCheckToy checkToy ) :
            base( facade )
        {
            _datumBucket = datumBucket;
            NewModifier = newModifier;
            CheckToy = checkToy;
        }

        public override async Task Do()
        {
            // A null bucket aborts this check's command with a failure before anything in it is
            // changed.
            if ( DatumBucket == null )
            {
                throw new CommandFailureException( Strings.Invalid_Inputs_ );
            }

            // Existing modifiers are cleared first so each geometry cubby ends up with only the
            // new one. The removal command is kept because Undo needs to reverse it.
            _removeMatModsFromDatumBucket = new RemoveMaterialModifiersFromDatumBucketCommand( Facade, _datumBucket, CheckToy.YieldList() )
            {
                BlockSweeps = true,
            };
            await DoNestedCommand( _removeMatModsFromDatumBucket );

            var cubbies =
                DatumBucket.Data.Children
                    .OfType<Cubby>()
                    .Where( c => c.Data is GeometryConstruction );
            // A single modifier toy instance is passed to every matching cubby.
            var modToy = new GDTMatModToy { Mod = NewModifier };
            foreach ( var cubby in cubbies )
            {
                cubby.SetSpecificSingleChild( modToy );
            }
        }

        /// <summary>
        /// Reverses Do in two steps. A fresh removal strips the modifiers Do attached, then undoing
        /// the original removal puts back the modifiers that were there before Do.
        /// </summary>
        public override async Task Undo()
        {
            var ToRedo = new RemoveMaterialModifiersFromDatumBucketCommand( Facade, _datumBucket, CheckToy.YieldList() )
            {
                BlockSweeps = true,
            };
            await DoNestedCommand( ToRedo );
            await _removeMatModsFromDatumBucket.Undo();
        }

    }
}
