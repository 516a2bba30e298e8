/*
 * Extends the command runner with read-only access to an undoer and a redoer.
 */
namespace UI.Interfaces.Commands.Base {
    public interface IUndoRedoCommandRunner : ICommandRunner {
        ICommandUndoer Undoer { get; }
        ICommandRedoer Redoer { get; }
    }
}
