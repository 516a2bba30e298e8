/*
 * Moves a set of cubbies under a new parent toy as an undoable command, after the base class
 * optionally clears the destination. Do, Undo and Redo each bracket the building change with waits
 * on the building change queue and dirt sweeps, so that queued work finishes before the next step
 * reads the building. The tracker returned by the move is kept for Undo. After every move or undo,
 * the InstManager is told which containers changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Commands.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Injection;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Prompting;
using System.Windows;
using System.Security.Cryptography;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Settings;
using GARSALIA.Instruments.Interface;
using GARSALIA.Core;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands.Base
{
    public class MoveCommand : MoveOrCopyCommandBase
    {
        public override string Description { get; set; } = Strings.MoveCommandDescription;

        public MoveCommand(IFacade facade, IEnumerable<Cubby> cubbiesToMove, Toy newParentToy, bool clearDestination = false, int index = -1) : base(facade, cubbiesToMove, newParentToy, clearDestination, index)
        { }

        /// <summary>
        /// Result of the most recent MoveCubbies call; replaced on every Do or Redo and handed back
        /// to UndoMoveCubbies in Undo.
        /// </summary>
        MoveCubbiesTracker _moveTracker;
        /// <summary>
        /// Stays null when the new parent had no view model during Do, and then Undo and Redo skip
        /// it.
        /// </summary>
        ICommandBase? _visibilityCmd;
       

        public async override Task Do()
        {
            await this.Facade.DemandDirtSweep(); // Because we don't know if there are anymore outstanding sweeper operations, we request a full sweep here prior to moving anything
            await base.Do();
            await this.Facade.WaitForBuildingChangeQueueToCatchUp();
            await MoveAndFailIfNoSuccess();
            await this.Facade.WaitForBuildingChangeQueueToCatchUp();

            // Avoid toys being hidden after moving them
            var vm = Facade.ViewModelForToy(_newParentToy);
            if (vm != null)
            {
                // Reapplies the parent's current visibility state to the parent as a nested
                // command, so it is undone and redone together with the move.
                _visibilityCmd = new SetVisibilityCommand(Facade, _newParentToy.Yield(), vm.VisibilityState);
                await DoNestedCommand(_visibilityCmd);
            }

            NotifyInstManagerOfMove(_newParentToy.Yield());
            await this.Facade.DemandDirtSweep();
            await this.Facade.WaitForBuildingChangeQueueToCatchUp();            
        }

        public override async Task Undo()
        {
            await this.Facade.WaitForBuildingChangeQueueToCatchUp();

            if (_visibilityCmd != null)
                await _visibilityCmd.Undo();

            // Parents are read both before and after UndoMoveCubbies, so the list holds the new
            // parent as well as the restored original parents.
            var parentsToNotify = _cubbiesToMoveOrCopy.Select(c => c.GetParent()).ToList();
            Building.UndoMoveCubbies(_moveTracker,true);
            await this.Facade.WaitForBuildingChangeQueueToCatchUp(); // We should never add any additional events that
                                                                       // will not be used on Undo (in case we somehow call
                                                                       // undo multiple times)
            parentsToNotify.AddRange(_cubbiesToMoveOrCopy.Select(c => c.GetParent()));
            NotifyInstManagerOfMove(parentsToNotify);
            
            // The move is undone before base.Undo restores any cubbies deleted from the
            // destination, which reverses the order used in Do.
            await base.Undo();
            await this.Facade.DemandDirtSweep();
            await this.Facade.WaitForBuildingChangeQueueToCatchUp();
        }

        public async override Task Redo()
        {
            await base.Redo();
            await this.Facade.WaitForBuildingChangeQueueToCatchUp();

            await MoveAndFailIfNoSuccess();
            await this.Facade.WaitForBuildingChangeQueueToCatchUp();

            
            // Avoid toys being hidden after moving them
            if (_visibilityCmd != null)
                await _visibilityCmd.Redo();

            NotifyInstManagerOfMove(_newParentToy.Yield());
            await this.Facade.DemandDirtSweep();
            await this.Facade.WaitForBuildingChangeQueueToCatchUp();
        }

        private async Task MoveAndFailIfNoSuccess()
        {            
            // Store context what the parents of the toys being moved are at the moment.
            var originalParents = _cubbiesToMoveOrCopy.Select(c => c.GetParent()).ToList();

            GARSALIA.Data.Framework.Building.MoveCubbiesOptions opt = new GARSALIA.Data.Framework.Building.MoveCubbiesOptions()
            {
                AllowPrescribedChildrenToMove = false
            };
            // The tracker reports success and any exception instead of throwing; failure is
            // handled just below.
            _moveTracker = Building.MoveCubbies(_cubbiesToMoveOrCopy, _newParentToy, _destinationIndex, opt);
            if (!_moveTracker.success)
            {
                // The command records the result and the exception, requests a sweep and rethrows,
                // so Do or Redo stops before deselection and notification.
                LastResult = false; LastException = _moveTracker.exception; RequestDirtSweep(); throw LastException;
            }
            await Facade.SelectionManager.DeselectAll(SelectionSource.None);
            // Uses the parents captured before the move, because after it the moved cubbies report
            // their new location.
            NotifyInstManagerOfMove(originalParents);
        }

        private void NotifyInstManagerOfMove(IEnumerable<Thing> originalParents)
        {
            // The new parent is always appended, so callers only pass the other containers that
            // changed.
            var parentsToReset = new List<Thing>(originalParents) { this._newParentToy };

            Facade.InstManager.OnContainerContentsChanged(parentsToReset);
        }
    }
}
