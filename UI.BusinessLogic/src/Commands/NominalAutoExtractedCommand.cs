/*
 * Wraps a delete of the given nominal cubbies with inverted meaning: Do does nothing, Undo
 * performs the delete, and Redo restores the cubbies. The _alreadyDone flag makes the first Undo
 * call Do on the delete and every later Undo call Redo.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class NominalAutoExtractedCommand : CommandBase
    {
        private readonly DeleteCommand _deleteCommand;
        private bool _alreadyDone = false;

        public NominalAutoExtractedCommand(IFacade facade, IEnumerable<Cubby> nominalCubbies) : base(facade)
        {
            _deleteCommand = new DeleteCommand(facade, nominalCubbies);
        }

        public override async Task Do()
        {
        }

        public override async Task Undo()
        {
            if (_alreadyDone)
                await _deleteCommand.Redo();
            else
            {
                _alreadyDone = true;
                await _deleteCommand.Do();
            }
        }

        public override async Task Redo()
        {
            await _deleteCommand.Undo();
        }

        /// <summary>
        /// Gets the Action description.
        /// </summary>
        public override string Description
        {
            get => Strings.AutoExtractionOfNominal;

            set { }
        }
    }
}
