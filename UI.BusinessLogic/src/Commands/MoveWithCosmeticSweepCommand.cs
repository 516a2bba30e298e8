using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.Interfaces.Data;
using UI.BusinessLogic.Commands.Base;

namespace UI.BusinessLogic.Commands {
    /// <summary>
    /// Represents the move commands for:
    ///     cut + paste
    /// Implements a basic move of toy data into a new container, and raises cosmetic change/compute
    /// </summary>
    public class MoveWithCosmeticSweepCommand : MoveCommand {
        /// <summary>
        /// Constructs an instance of the move command
        /// </summary>
        /// <param name="facade"></param>
        /// <param name="cubbies">Cubbies to be moved</param>
        /// <param name="newParentToy">Cubby of the new parent</param>
        /// <param name="clearDestination">Wipe the destination when true. Workaround for wonky Destination attribute.</param>
        /// <param name="index">The index in the new parent toy at which to add.</param>
        public MoveWithCosmeticSweepCommand ( IFacade facade, List<Cubby> cubbies, Toy newParentToy, bool clearDestination = false, int index = -1 )
            : base ( facade, cubbies, newParentToy, clearDestination, index ) {
        }


        /// <summary>
        /// The actual move action 
        /// </summary>
        public override async Task Do () {
            // The base move runs first, so the cosmetic event below sees the cubbies already in
            // their new container.
            await base.Do ();

            // also raise a cosmetic change event for the new container (we already happened for old container)
            Facade.Building.OnToyCosmeticChange ( _newParentToy );

            // The sweep is requested after the cosmetic event, so it runs on the final state of
            // both containers.
            RequestDirtSweep ();
        }

        /// <summary>
        /// Undo action
        /// </summary>
        public override async Task Undo () {
            // Undo raises the same event on the new parent, because that container has just lost
            // the moved cubbies and its cosmetic state changed again.
            await base.Undo ();

            // also raise a cosmetic change event for the new container (we already happened for old container)
            Facade.Building.OnToyCosmeticChange ( _newParentToy );

            RequestDirtSweep ();
        }

        /// <summary>
        /// Redo action 
        /// </summary>
        public override async Task Redo () {
            // we have to relocate the nominal cubbies
            await base.Redo ();

            // also raise a cosmetic change event for the new container (we already happened for old container)
            Facade.Building.OnToyCosmeticChange ( _newParentToy );

            RequestDirtSweep ();
        }

    }
}
