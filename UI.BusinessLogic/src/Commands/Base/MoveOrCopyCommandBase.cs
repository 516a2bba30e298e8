/*
 * Holds the shared state for moving or copying cubbies under a new parent. It also handles the
 * optional step of deleting the destination's existing cubbies first. Nested commands from that
 * step are kept in _cmds, so derived commands undo and redo them through the base calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Commands.Base
{
    public abstract class MoveOrCopyCommandBase : CommandBase 
    {
        protected readonly List<Cubby> _cubbiesToMoveOrCopy;
        protected readonly Toy _newParentToy;
        private readonly bool _clearDestination;
        protected readonly int _destinationIndex;
        protected readonly List<ICommandBase> _cmds = new List<ICommandBase>();

        protected MoveOrCopyCommandBase(IFacade facade, IEnumerable<Cubby> cubbiesToMoveOrCopy, Toy newParentToy, bool clearDestination = false, int index = -1) : base(facade)
        {
            // Copied to a list so that later changes to the caller's sequence do not alter what
            // the command works on.
            _cubbiesToMoveOrCopy = cubbiesToMoveOrCopy.ToList();
            // A null parent falls back to the data of the building root.
            _newParentToy = newParentToy ?? this.Building.Root.Data;
            _destinationIndex = index;
            _clearDestination = clearDestination;
        }

        public async override Task Do()
        {
            // We only want to clear the destination if it was requested (e.g. from a drag/drop)
            if (_clearDestination) 
            {
                // Every Cubby child of the destination is deleted in one nested DeleteCommand.
                // That command is recorded only when there was something to delete.
                var delCubbiesFirst = _newParentToy.Children.OfType<Cubby>().ToList();
                if (delCubbiesFirst.Any())
                {
                    var delCmd = new DeleteCommand(Facade, delCubbiesFirst);
                    await DoNestedCommand(delCmd);
                    _cmds.Add(delCmd);
                }
            }
        }

        public async override Task Undo()
        {
            // Reversing in place undoes nested commands newest first. Redo reverses the list
            // again, which restores the original order only when calls alternate Undo then Redo.
            _cmds.Reverse();
            foreach (ICommandBase cmd in _cmds)
                await cmd.Undo();
        }

        public async override Task Redo()
        {
            _cmds.Reverse();
            foreach (ICommandBase cmd in _cmds)
                await cmd.Redo();
        }

        public IReadOnlyCollection<Cubby> ToMoveOrCopy => _cubbiesToMoveOrCopy.AsReadOnly();
        public Toy NewParent => _newParentToy;
    }
}
