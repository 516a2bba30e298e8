/*
 * Dissolves group nodes. For each selected cubby holding a Node, its child cubbies are moved into
 * the node's direct parent at the node's own index, and the emptied nodes are then deleted. The
 * move and delete commands are run directly and kept in fields, so Undo and Redo replay them by
 * hand in mirrored order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.BusinessLogic.Commands.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Uses MoveCommands and DeleteCommand to disassemble nodes into plain old Toys.
    /// </summary>
    public class UngroupCommand : CommandBase
    {
        #region Properties

        private List<MoveCommand> _moveCommands;
        private DeleteCommand _deleteCommand;

        public List<Cubby> CubbiesToUngroup { get; set; }

        public override string Description { get; set; } = Strings.Ungroup;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public UngroupCommand(IFacade facade, List<Cubby> cubbiesToUngroup)
            : base(facade)
        {
            CubbiesToUngroup = cubbiesToUngroup;
        }

        #endregion

        /// <summary>
        /// Performs the Command's inner logic.
        /// </summary>
        /// <returns></returns>
        public override async Task Do()
        {
            if (CubbiesToUngroup == null || !CubbiesToUngroup.Any())
                return;

            // Cubbies whose toy is not a Node are ignored; if none remain, the command does
            // nothing and Undo finds no stored commands.
            var nodesToBeRemoved = CubbiesToUngroup.Where(c => c.GetToy() is Node).ToList();

            if (!nodesToBeRemoved.Any())
            {
                // Nothing to do.
                return;
            }

            if (nodesToBeRemoved.Any())
            {
                _moveCommands = new List<MoveCommand>();

                foreach (var node in nodesToBeRemoved)
                {
                    var directParent = node.FirstTreeNodeParent();
                    var children = node.Data.Children.OfType<Cubby>().ToList();

                    // The children go to the parent's data at the node's index, so they take the
                    // node's place in the tree; a node without a tree parent passes null as the
                    // target.
                    var moveCmd = new MoveCommand(Facade, children,
                        directParent?.Data, false,
                        node.IndexInParent());

                    await moveCmd.Do();
                    _moveCommands.Add(moveCmd);
                }

                _deleteCommand = new DeleteCommand(Facade, nodesToBeRemoved);
                // The delete runs only after every node's child cubbies have been moved out.
                await _deleteCommand.Do();
            }

            RequestDirtSweep();
        }   

        public override async Task Undo()
        {
            // Don't undo this on error
            if (_deleteCommand != null)
            {
                // The deleted nodes come back first so that the moves can be undone into them; the
                // moves are then undone last-first.
                await _deleteCommand.Undo();
            }

            if (_moveCommands != null && _moveCommands.Any())
            {
                _moveCommands.Reverse();

                foreach (var cmd in _moveCommands)
                {
                    await cmd.Undo();
                }
            }
        }

        public override async Task Redo()
        {
            if (_moveCommands != null && _moveCommands.Any())
            {
                // Undo reversed this list in place, so reversing it again restores the original
                // order before the moves are redone, ahead of the delete.
                _moveCommands.Reverse();

                foreach (var cmd in _moveCommands)
                {
                    await cmd.Redo();
                }
            }

            if (_deleteCommand != null)
            {
                await _deleteCommand.Redo();
            }
        }
    }
}
