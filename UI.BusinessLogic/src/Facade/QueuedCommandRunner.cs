/*
 * Runs commands through one processing queue and owns the undoer and redoer that record them. Run
 * wraps a command together with both stacks in a queue item, enqueues it and awaits its
 * processing. The undoer and redoer send their entries back through ProcessInQueue into the same
 * queue, so do, undo and redo items all pass through this one queue. The constructor links the
 * undoer and redoer to each other and gives both the same facade and document-count setting.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;
using GARSALIA.Logging;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Localization;
using Unit = System.Reactive.Unit;
using GARSALIA.Core;
using UI.Settings;

namespace UI.BusinessLogic.Facade
{
    public class QueuedCommandRunner : GarsaliaLightVmBase, IUndoRedoCommandRunner
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("QueuedRunnerForFacade");
        private readonly GarsaliaQueue _processingQueue = new GarsaliaQueue("Command Processing Queue");
        private readonly CommandProcessor _processor;
        private readonly CommandUndoer _undoer;
        private readonly CommandRedoer _redoer;
        private readonly bool? _logCommands;
        private readonly Action _doAfterCommand;
        public QueuedCommandRunner(bool toastOnError = true, bool? logCommands = null, IFacade facade = null, Action doAfterCommand = null, bool affectsDocumentCount = true)
        {
            _logCommands = logCommands;
            _doAfterCommand = doAfterCommand;
            // The processor is built over the same queue that items are enqueued on, and
            // toastOnError goes only to the processor.
            _processor = new CommandProcessor(_processingQueue, toastOnError);
            _redoer = new CommandRedoer(ProcessInQueue)
            {
                Facade = facade,
                AffectsDocumentCount = affectsDocumentCount
            };
            _undoer = new CommandUndoer(ProcessInQueue)
            {
                Facade = facade,
                AffectsDocumentCount = affectsDocumentCount
            };

            _redoer.Undoer = _undoer;
            _undoer.Redoer = _redoer;
        }

        public ICommandUndoer Undoer => _undoer;

        public ICommandRedoer Redoer => _redoer;

        /// <summary>
        /// Always returns true here; subclasses can override it.
        /// </summary>
        public virtual bool CanRun(ICommandBase cmd)
        {
            return true;
        }

        public virtual async Task Run(ICommandBase cmd)
        {
            // A null command returns at once, and doAfterCommand is not called.
            if (cmd == null)
            {
                return;
            }
            var queueItem = new DoCommandQueueItem(_undoer,
                cmd,
                _redoer,
                _logCommands);
            if (string.IsNullOrWhiteSpace(cmd.Description))
            {
                logger.Warn($"Description empty for {cmd.GetType()}.");
            }
            _processingQueue.Enqueue(queueItem);
            // Completes once the queue has processed this item; only after that does the
            // after-command action run.
            await queueItem.WaitToBeProcessed();
            _doAfterCommand?.Invoke();
        }

        public Task WaitForQueueToEmpty()
        {
            // While the processor is paused, the queue is not waited on and the returned task
            // completes regardless of the items still queued.
            return _processor.Paused ? Task.Run(() => { }) : Task.Run(() => _processingQueue.MarkQueueAndWaitForMarkerToBeProcessed());
        }

        private Task ProcessInQueue(UndoRedoStackItem item)
            {
                // An entry without a command produces a task that completes without enqueuing
                // anything.
                if (item?.Command == null)
                {
                    return Task.Run(() => { });
                }

                var cmd = item.Command;

            // Entries pushed by AddUndo (InUndo true) are enqueued as undo items that are given
            // the redoer. All other entries become redo items that are given both stacks.
            if (item.InUndo)
            {
                var queueItem = new UndoCommandQueueItem(_redoer, cmd);
                _processingQueue.Enqueue(queueItem);
                return queueItem.WaitToBeProcessed();
            }
            else
            {
                var queueItem = new RedoCommandQueueItem(_undoer, cmd, _redoer);
                _processingQueue.Enqueue(queueItem);
                return queueItem.WaitToBeProcessed();
            }
        }

        protected override void OnDispose()
        {
            // Pending items are drained before the processor is disposed, unless the processor is
            // paused; the undoer and redoer are disposed last.
            if (!_processor.Paused)
            {
                _processingQueue.MarkQueueAndWaitForMarkerToBeProcessed();
            }
            _processor.Dispose();
            _undoer.Dispose();
            _redoer.Dispose();
        }
    }
}
