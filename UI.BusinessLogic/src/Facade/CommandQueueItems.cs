/*
 * Wraps a command for the command queue so it can be done, undone or redone, recording the outcome
 * on the command and setting a signal when processing ends. Process is the shared path. It resets
 * the command's result fields, awaits the subclass's OnProcess, records any exception and may
 * toast a user message, then calls PostProcess only on success. Do items push successful undoable
 * commands onto the undo list and clear redo; redo items push onto undo without clearing redo;
 * undo items push onto redo. For do and redo, that bookkeeping happens only under unit tests or
 * when change tracking is on.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Logging;
using Prism.Events;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Injection;
using UI.Interfaces.Commands.Base;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;

namespace UI.BusinessLogic.Facade
{
    public abstract class CommandQueueItem
    {
        protected abstract Task OnProcess();

        protected abstract void PostProcess();

        /// <summary>
        /// Resolved from the IoC container on every access rather than held.
        /// </summary>
        static IEventAggregator Aggregator => IoC.Current.Container.GetInstance<IEventAggregator>();

        /// <summary>
        /// Starts unset and is set when processing finishes or is aborted; nothing here resets it.
        /// </summary>
        private readonly ManualResetEvent _processed = new ManualResetEvent(false);

        protected CommandQueueItem(ICommandBase cmd)
        {
            Command = cmd;
        }

        public ICommandBase Command { get; }

        /// <summary>
        /// Blocks a thread-pool thread on the event until the item is processed or aborted, and the
        /// returned task completes then.
        /// </summary>
        public Task WaitToBeProcessed()
        {
            return
                Task.Run(() => _processed.WaitOne());
        }

        public void AbortProcessing()
        {
            _processed.Set();
        }

        /// <summary>
        /// The token argument is stored on the command even when null, replacing any earlier one.
        /// </summary>
        public async Task Process(CancellationTokenSource token, bool toastOnError)
        {
            try
            {
                Command.CancelToken = token;
                Command.LastResult = true;
                Command.LastException = null;
                Command.LastStart = DateTime.Now;

                var task = OnProcess();
                await task;
                if (task.Exception != null)
                {
                    Command.LastResult = false;
                    Command.LastException = task.Exception;
                    logger.Error("Execution of command interrupted", task.Exception);
                    throw (task.Exception);
                }
            }
            catch (Exception ex)
            {
                // Any failure, cancellation included, is recorded on the command rather than
                // rethrown, so Process itself does not fault because of the command.
                Command.LastResult = false;
                Command.LastException = ex;
                logger.Error("Execution of command interrupted", ex);
                if (toastOnError)
                {
                    // The message is mapped from the command; null means nothing is shown.
                    var message = MapCommandExceptionToUserMessage.GetErrorMessage(Command);
                    if (message != null)
                        PostMessageForUser(message);
                }
            }
            finally
            {
                // PostProcess runs only when LastResult is still true, so a failed command is not
                // added to the undo or redo lists.
                Command.LastEnd = DateTime.Now;
                if (Command.LastResult)
                {
                    PostProcess();
                }
                else
                {
                    logger.Error("Command LastResult = false: " + Command.Description);
                }

                // Set after PostProcess returns, so waiters resume once undo and redo bookkeeping
                // is done; it is set on failure too.
                _processed.Set();
            }
        }

        /// <summary>
        /// Publishes a toast titled with the message that lasts four seconds.
        /// </summary>
        void PostMessageForUser(string message, bool error = true)
        {
            Aggregator.GetEvent<ShowToastEvent>().Publish(new ShowToastPayload() { ToastTitle = message, ToastDuration = TimeSpan.FromSeconds(4) });
        }


        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(CommandQueueItem));

        /// <summary>
        /// Default for whether do items log commands and undo items log undone ones; do items read
        /// it once when constructed.
        /// </summary>
        public static bool LogCommands
        {
            set;
            get;
        } = false;
    }


    /// <summary>
    /// Runs Redo and, on success, records the command as undoable without clearing the redo list,
    /// so further redos stay available.
    /// </summary>
    internal class RedoCommandQueueItem : DoCommandQueueItem
    {
        public RedoCommandQueueItem(ICommandUndoer undoer, ICommandBase cmd, ICommandRedoer redoer) : base(undoer, cmd, redoer)
        {
        }

        protected override Task OnProcess()
        {
            return Command.Redo();
        }

        protected override void PostProcess()
        {
            if (Command.CanUndo)
            {
                if (Globals.InUnitTest || ApplicationSettings.Instance.TrackChanges)
                {
                    _undoer.AddUndo(Command);
                }
            }
        }
    }

    internal class UndoCommandQueueItem : CommandQueueItem
    {
        readonly ICommandRedoer _redoer;

        public UndoCommandQueueItem(ICommandRedoer redoer, ICommandBase cmd) : base(cmd)
        {
            _redoer = redoer;
        }

        /// <summary>
        /// Undone commands go to the redo list whether or not change tracking is on; logging checks
        /// LogCommands at that moment.
        /// </summary>
        protected override void PostProcess()
        {
            if (LogCommands)
            {
                Command.Facade.CommandLogger?.LogCommandUndone(Command);
            }

            _redoer.AddRedo(Command);
        }

        protected override Task OnProcess()
        {
            return Command.Undo();
        }
    }

    internal class DoCommandQueueItem : CommandQueueItem
    {
        /// <summary>
        /// Protected so redo items can add to the same undo list.
        /// </summary>
        protected readonly ICommandUndoer _undoer;
        readonly ICommandRedoer _redoer;
        readonly bool _logCommands;

        /// <summary>
        /// A null logCommands falls back to the static LogCommands value at construction time.
        /// </summary>
        public DoCommandQueueItem(ICommandUndoer undoer, ICommandBase cmd, ICommandRedoer redoer, bool? logCommands = null) : base(cmd)
        {
            _logCommands = logCommands ?? LogCommands;
            _redoer = redoer;
            _undoer = undoer;
        }

        /// <summary>
        /// A new action invalidates redo history, so the redo list is cleared whenever the command
        /// is recorded for undo.
        /// </summary>
        protected override void PostProcess()
        {
            if (Command.CanUndo)
            {
                if (Globals.InUnitTest || ApplicationSettings.Instance.TrackChanges)
                {
                    _undoer.AddUndo(Command);
                    _redoer.Clear();
                }
            }
        }

        protected override Task OnProcess()
        {
            if (_logCommands)
            {
                // A command that only stands for nested ones gets a DoOnNested callback that logs
                // each nested command linked to it, instead of being logged itself.
                if (Command is IMayRepresentNestedCommands represent && represent.OnlyNestedCommands)
                {
                    represent.DoOnNested = (c) =>
                        c.Facade?.CommandLogger?.LogLinkedCommandRan(Command, c);
                }
                else
                {
                    Command.Facade?.CommandLogger?.LogCommandRan(Command);
                }
            }
            // Logging happens before Do, so a command that then fails is still logged as run.
            return Command.Do();
        }
    }
}
