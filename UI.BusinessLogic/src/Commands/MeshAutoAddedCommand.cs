/*
 * Records meshes that were added automatically as an undoable step without adding them a second
 * time. Do does nothing. The first Undo removes the mesh cubbies by running a wrapped delete
 * command as a nested command, and Redo brings them back by undoing that delete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class MeshAutoAddedCommand : CommandBase
    {
        private readonly DeleteCommand _deleteCommand;
        /// <summary>
        /// False until the first Undo. After that the delete has already run once, so later undos
        /// replay it through its Redo.
        /// </summary>
        private bool _alreadyDone;

        public MeshAutoAddedCommand(IFacade facade, IEnumerable<Cubby> addedMeshCubbies) : base(facade)
        {
            _deleteCommand = new DeleteCommand(facade, addedMeshCubbies, DeletionMode.Default);
        }

        public override async Task Do()
        {

        }

        public override async Task Undo()
        {
            if (_alreadyDone)
            {
                await _deleteCommand.Redo();
            }
            else
            {
                _alreadyDone = true;
                await DoNestedCommand(_deleteCommand);
            }
        }

        public override async Task Redo()
        {
            await _deleteCommand.Undo();
            // Asks for a dirt sweep after the restore, since the mesh cubbies come back through
            // the delete command's Undo.
            RequestDirtSweep();
        }

        public override string Description
        {
            get => Strings.MeshMeasurement;
            set { }
        }
    }
}
