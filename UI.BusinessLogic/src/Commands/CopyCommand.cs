using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.BusinessLogic.Commands.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands {
    /// <summary>
    /// Copy from one toy into another
    /// </summary>
    public class CopyCommand : MoveOrCopyCommandBase {
        /// <summary>
        /// Set by each copy (Do and Redo) and read by Undo and NewCubbies, so it always belongs to
        /// the most recent copy; it stays null until the first copy runs.
        /// </summary>
        CopyCubbiesTracker _copyTracker;

        /// <summary>
        /// Constructs CopyCommand by cubbies
        /// </summary>
        /// <param name="facade"></param>
        /// <param name="cubbiesToCopy">Cubby to be moved</param>
        /// <param name="newParentToy">New parent toy</param>
        /// <param name="clearDestination">Clears destination when true. Workaround for wonky Destination attribute.add</param>
        /// <param name="index">The index in the new parent toy at which to add.</param>
        public CopyCommand ( IFacade facade, IEnumerable<Cubby> cubbiesToCopy, Toy newParentToy, bool clearDestination = false, int index = -1 ) 
            : base ( facade, cubbiesToCopy,  newParentToy, clearDestination, index ) {
        }

        /// <summary>
        /// Constructs CopyCommand by toys
        /// </summary>
        /// <param name="facade"></param>
        /// <param name="toysToCopy">Toys to move</param>
        /// <param name="newParentToy">New parent toy</param>
        /// <param name="clearDestination">Clears destination when true. Workaround for wonky Destination attribute.add</param>
        /// <param name="index">The index in the new parent toy at which to add.</param>
        public CopyCommand ( IFacade facade, IEnumerable<Toy> toysToCopy, Toy newParentToy, bool clearDestination = false, int index = -1 )
            : base ( facade, toysToCopy.Select ( t => t.GetFirstHolderOfMe () ).ToList (),  newParentToy, clearDestination, index ) {
        }

        /// <summary>
        /// The actual copy action 
        /// </summary>
        public override async Task Do () {
            // Sweeping before the base move starts the copy from a settled building, so pending
            // changes are not mixed into the copied data.
            await Facade.DemandDirtSweep ();

            // call first move and move the toys
            await base.Do ();

            // now do our copy work (note: move has already worked with the building object and saved off copyable data sets)
            CopyAndFailIfNoSuccess ();

            // we do not raise cosmetic change or compute since the toys themselves were not altered (only additional data has been added to Building object)
            // however we should dirt sweep, as measured data on a tool has been created
            RequestDirtSweep ();
        }

        /// <summary>
        /// Undo action
        /// </summary>
        public override async Task Undo () {
            await Facade.DemandDirtSweep ();
            await Facade.WaitForBuildingChangeQueueToCatchUp ();

            // The copy data is removed before the base undo so that the move undo sees the tree
            // without the extra copied entries.
            var building = Building;

            // undo is kinda redundant... so really just remove the copy data then do a move undo
            building.UndoCopyCubbies ( _copyTracker );

            // move itself has already been undone in time (that is, undos occur in reverse order)
            await base.Undo ();

            // The instrument manager is told again after undo, because the container contents
            // changed back and its views would otherwise still show the copies.
            NotifyInstManagerOfCopy ();

            await Facade.DemandDirtSweep ();
            await Facade.WaitForBuildingChangeQueueToCatchUp ();
        }

        /// <summary>
        /// Redo action 
        /// </summary>
        public override async Task Redo () {
            // we have to relocate the nominal cubbies
            await base.Redo ();

            // here instead of doing the real work (since we have all the lists of stuff already) 
            // we just call the regular copy, and assume that the undo worked
            CopyAndFailIfNoSuccess ();

            // Redo waits for the change queue here because, unlike Do, nothing after this point
            // requests a sweep.
            await Facade.DemandDirtSweep ();
            await Facade.WaitForBuildingChangeQueueToCatchUp ();
        }

        /// <summary>
        /// Does a copy, and fails the command if not successful
        /// </summary>
        /// <exception cref="Exception">Throws the exception that occurred in the copy</exception>
        void CopyAndFailIfNoSuccess () {
            var building = Building;
            // The copy goes into the same parent and index the base move used, so undo of the move
            // and undo of the copy both refer to the same destination.
            _copyTracker = building.CopyCubbies ( _cubbiesToMoveOrCopy, _newParentToy, out var _, destinationIndex: _destinationIndex );

            if ( _copyTracker.success ) {
                NotifyInstManagerOfCopy ();
            } else {
                LastResult = false;
                LastException = _copyTracker.exception;

                // A failure with no exception only clears LastResult and returns quietly; only a
                // failure that carries an exception requests a sweep and throws.
                if ( LastException != null ) {
                    // the copy failed, do our damn dirt sweep since it wont happen automatically
                    RequestDirtSweep ();
                    throw LastException;
                }
            }
        }

        /// <summary>
        /// Notifies the toy manager that we've dropped new toys in a container, so it will be updated.
        /// </summary>
        private void NotifyInstManagerOfCopy () {
            // Only the destination container is reported; the source container is not part of this
            // notification.
            Facade.InstManager.OnContainerContentsChanged ( _newParentToy.Yield () );
        }

        /// <summary>
        /// Gets the command description
        /// </summary>
        public override string Description {
            get { return Strings.Copy; }
            // The setter ignores assignments, so the description is always the localized copy
            // string.
            set { }
        }

        /// <summary>
        /// The cubbies created by the last copy, null if no copy has been done.
        /// </summary>
        public List<Cubby> NewCubbies => _copyTracker?.newCubbies;
    }
}
