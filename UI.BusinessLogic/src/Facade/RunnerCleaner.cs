/*
 * Tears down a temporary undo/redo command runner once its work ends. It either folds everything
 * that runner recorded into one command on a second runner or undoes it all. Cleanup calls
 * EmptyCommands first, then runs the finish callback, disposes the temporary runner and finally
 * disposes itself; once disposed, both public methods return at once. EmptyCommands waits for the
 * runner's queue to drain before reading its undo history, so queued commands are included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.BusinessLogic.Commands;

namespace UI.BusinessLogic.Facade;

public class RunnerCleaner : GarsaliaLightVmBase, IRunnerCleaner
{
    private readonly Action _onFinished;
    /// <summary>
    /// Runner whose undo history is emptied here and which Cleanup disposes.
    /// </summary>
    private readonly IUndoRedoCommandRunner _runner;
    /// <summary>
    /// Runner that receives the merged command on the wrap path; this class never disposes it.
    /// </summary>
    private readonly IUndoRedoCommandRunner _facadeRunner;
    private readonly IFacade _facade;

    public RunnerCleaner(Action onFinished, IUndoRedoCommandRunner runner, IUndoRedoCommandRunner facadeRunner, IFacade facade)
    {
        // The facade is stored without a null check, unlike the other three arguments.
        _facade = facade;
        _facadeRunner = facadeRunner ?? throw new ArgumentNullException(nameof(facadeRunner));
        _runner = runner ?? throw new ArgumentNullException(nameof(runner));
        _onFinished = onFinished ?? throw new ArgumentNullException(nameof(onFinished));
    }

    public async Task Cleanup(bool wrapCmds, Func<string> cmdName, bool undo = true)
    {
        if (_disposed)
        {
            return;
        }
        await EmptyCommands(cmdName, wrapCmds, undo);
        _onFinished();
        _runner.Dispose();
        Dispose();
    }

    public async Task EmptyCommands(Func<string> name, bool wrap = true, bool undo = true, Func<(List<ICommandBase> cmds, IFacade facade, Func<string> cmdName), ICommandBase> customWrapCommands = null)
    {
        if (_disposed)
        {
            return;
        }
        // With undo false nothing is merged or undone, yet Cleanup still runs the callback and
        // disposes the runner.
        if (!undo)
        {
            return;
        }
        await _runner.WaitForQueueToEmpty();
        var cmds = _runner.Undoer.Undos.Select(u => u.Command).ToList();
        if (wrap)
        {
            if (cmds.Any())
            {
                var reverse = cmds.ToList();
                // Reverses the order as read from Undos; for Undos commands A, B, C the merged
                // command receives C, B, A.
                reverse.Reverse();
                ICommandBase mergedCmd;
                if (customWrapCommands is not null)
                {
                    mergedCmd = customWrapCommands((reverse, _facade, name));
                }
                else
                {
                    // AlreadyDone marks the merged command as having taken effect, since every
                    // command in it sits in the undo history of the temporary runner.
                    mergedCmd = new MultiCommand(_facade, reverse, name()) { AlreadyDone = true };
                }
                if (mergedCmd != null)
                {
                    await _facadeRunner.Run(mergedCmd);
                }
                // The history is cleared even when a custom wrapper returns null, so the commands
                // are then dropped without being merged anywhere.
                _runner.Undoer.Clear();
            }
        }
        else if (cmds.Any())
        {
            // Refreshes must finish before the undo starts, and update responses stay paused while
            // the commands are undone.
            await _facade.WaitForRefreshesToComplete();
            await _facade.ExecuteWithPausedUpdateResponse(() => CleanupCommands(cmds));
        }
    }

    private async Task<bool> CleanupCommands(IList<ICommandBase> cmds)
    {
        await _runner.Undoer.UndoCommands(cmds);
        _facade.RequestDirtSweep();
        await _facade.WaitForBuildingChangeQueueToCatchUp();
        // The dirt sweep request and the wait on the building change queue are awaited inside the
        // paused-response call; true is the value handed back through
        // ExecuteWithPausedUpdateResponse.
        return true;
    }
}
