/*
 * Extends the standard delete command so that every delete, undo and redo ends the same way: each
 * toy that directly owned a deleted cubby is told of a cosmetic change, and then a dirt sweep is
 * requested. The parent list is built once in the constructor, before any deletion runs, so later
 * undo and redo still have it.
 */
using GARSALIA.Data.Framework;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class DeleteWithCosmeticSweepCommand : DeleteCommand
    {
        /// <summary>
        /// Can hold the same toy more than once when several deleted cubbies share a parent; each
        /// entry gets its own notification.
        /// </summary>
        private List<Toy> _parentsToSweep = new List<Toy>();
        public DeleteWithCosmeticSweepCommand(IFacade facade, IEnumerable<Cubby> toDelete, DeletionMode deletionMode = DeletionMode.Default) : base(facade, toDelete, deletionMode)
        {
            foreach (var cubby in CubbiesToDelete)
            {
                if (cubby.Parent is Toy parentToy)
                {
                    _parentsToSweep.Add(parentToy);
                }
            }
        }

        public async override Task Do()
        {
            // The base operation runs first, so the notifications come after the building has
            // changed.
            await base.Do();
            foreach (var parentToy in _parentsToSweep)
            {
                Facade.Building.OnToyCosmeticChange(parentToy);
            }
            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            await base.Undo();
            foreach (var parentToy in _parentsToSweep)
            {
                Facade.Building.OnToyCosmeticChange(parentToy);
            }
            RequestDirtSweep();
        }

        public override async Task Redo()
        {
            await base.Redo();
            foreach (var parentToy in _parentsToSweep)
            {
                Facade.Building.OnToyCosmeticChange(parentToy);
            }
            RequestDirtSweep();
        }
    }
}
