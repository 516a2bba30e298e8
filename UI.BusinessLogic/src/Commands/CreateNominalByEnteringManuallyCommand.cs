/*
 * Gives each listed construction a newly made nominal placed in the building converter's working
 * frame, applying it through a nested SetNominalCommand. Do narrows the stored list to the
 * constructions that actually received a nominal. Undo deletes those nominals' holder cubbies
 * through a DeleteCommand that it keeps, and Redo reverses that delete, so Redo relies on Undo
 * having run first.
 */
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

namespace UI.BusinessLogic.Commands
{
    public class CreateNominalByEnteringManuallyCommand : CommandBase
    {
        List<Construction> _constructions;

        DeleteCommand _deleteCommand;

        public CreateNominalByEnteringManuallyCommand(IFacade facade, List<Construction> constructions)
            : base(facade)
        {
            _constructions = constructions;
        }

        public override async Task Do()
        {
            var actuallyModifiedConstructions = new List<Construction>();
            foreach (var construction in _constructions)
            {
                var newNominal = construction.MakeNewNominal();
                // A construction that cannot make a nominal is skipped and later left out of undo.
                if (newNominal == null)
                {
                    continue;
                }
                actuallyModifiedConstructions.Add(construction);
                newNominal.Transform = Building.Converter.WorkingFrame;
                await DoNestedCommand(new SetNominalCommand(Facade, construction.Yield(), newNominal));
            }
            // Replacing the list means Undo only touches constructions that changed, and when none
            // changed, Undoable becomes false.
            _constructions = actuallyModifiedConstructions;

            RequestDirtSweep();
        }


        public override async Task Undo()
        {
            var cubbies = new List<Cubby>();
            foreach (var construction in _constructions)
            {
                var nominal = construction.GetNominal();
                // A construction whose nominal is gone at undo time adds no cubby to the delete.
                if (nominal != null)
                {
                    var holder = nominal.GetFirstHolderOfMe();
                    cubbies.Add(holder);
                }
            }

            _deleteCommand = new DeleteCommand(Facade, cubbies);
            await DoNestedCommand(_deleteCommand);

            RequestDirtSweep();
        }

        public override async Task Redo()
        {

            await _deleteCommand.Undo();

            RequestDirtSweep();
        }

        public sealed override string Description { get => Strings.CreateNominal; set { } }

        protected override bool Undoable => _constructions.Any();
    }

}
