/*
 * Combines the base command with sweep-blocking and status-message contracts and adds a getter for
 * the resulting Toy.
 */
using GARSALIA.Data.Framework;
using UI.Interfaces.Dialogs;

namespace UI.Interfaces.Commands.Base {
    public interface ICommandWithToyResult : ICommandBase, IBlockSweeps, IStatusMessage {
        Toy GetToy();
    }
}
