/*
 * Runs queued commands one at a time, starting processing at above-normal thread priority. Each
 * batch is walked in order: command items are processed and awaited, queue markers get
 * ProcessMarkerPacket, and other entries are skipped. After a batch, DequeueAll pulls everything
 * queued meanwhile, and the loop repeats until nothing is left. It then asks the facade of the
 * last command seen for a dirt sweep. Disposal or an active queue shield stops the loop at once,
 * while _quickOut aborts the remaining items so their waiters are released without running them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Core;
using Prism;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using StatusDialogViewModel = UI.BusinessLogic.ViewModels.StatusDialogViewModel;

namespace UI.BusinessLogic.Facade
{
    internal class CommandProcessor : GarsaliaQueueProcessor
    {
        /// <summary>
        /// When set, remaining items are aborted rather than run and no further batch is dequeued.
        /// </summary>
        private bool _quickOut;
        /// <summary>
        /// Passed to each item's Process so failures can be shown to the user as a toast.
        /// </summary>
        private readonly bool _toastOnError;
        private static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger(nameof(CommandProcessor));

        public CommandProcessor(GarsaliaQueue queueToProcess, bool toastOnError ) : base(queueToProcess)
        {
            _toastOnError = toastOnError;
            StartProcessor(System.Threading.ThreadPriority.AboveNormal, true);
        }

        public override async Task OnProcessData(List<object> data)
        {
            // Holds the facade of the most recent command so the dirt sweep after the loop can use
            // it.
            IFacade lastFacade = default;
            do
            {
                foreach (var cmdQueueBaseItem in data)
                {
                    // Returning here skips the dirt sweep and leaves the remaining items
                    // unprocessed.
                    if (_disposed || QueueShieldActive)
                    {
                        return; /* EARLY OUT. */
                    }
                    // Aborting sets the item's processed signal, so anything waiting in
                    // WaitToBeProcessed resumes even though the command never ran.
                    if (_quickOut)
                    {
                        (cmdQueueBaseItem as CommandQueueItem)?.AbortProcessing();
                        continue;
                    }

                    // Non-command entries carry no command, so lastFacade is not updated for them.
                    if (!(cmdQueueBaseItem is CommandQueueItem baseItem))
                    {
                        if (cmdQueueBaseItem is QueueMarker marker)
                        {
                            marker.ProcessMarkerPacket();
                        }
                        continue; /* AutoSave etc. */
                    }

                    lastFacade = baseItem.Command.Facade;

                    StatusDialogViewModel statusVm = null;
                    Task processTask = null;
                    // A status dialog is made only outside unit tests and only when the command
                    // asks for a progress indicator delay; the cast requires every queued command
                    // to implement IStatusMessage.
                    if (!GARSALIA.Core.Globals.InUnitTest &&
                        ((IStatusMessage)baseItem.Command).ProgressIndicatorDelay != null)
                    {
                        logger.Debug("Command: " + baseItem.Command.Description + ", requests " +
                                     (((IStatusMessage)baseItem.Command).BlockDuringExecution
                                         ? "BLOCKING"
                                         : "NONBLOCKING") + " dialog with " +
                                     ((IStatusMessage)baseItem.Command).ProgressIndicatorDelay.ToString() + " ms delay");

                        statusVm = new StatusDialogViewModel(((IStatusMessage)baseItem.Command).BlockDuringExecution,
                            baseItem.Command.StatusUpdater as StatusUpdater, baseItem.Command.ProgressUpdater);
                    }

                    // Cancelable commands get a fresh CancellationTokenSource, which Process
                    // stores on the command; non-cancelable ones get null.
                    if (((IStatusMessage) baseItem.Command).IsCancelable)
                    {
                        if (statusVm != null)
                        {
                            // Cancelling from the dialog triggers the command's token, then awaits
                            // whichever task has been assigned to the captured processTask when
                            // the handler runs.
                            statusVm.ConsumerCancelResponse = async () =>
                                {
                                    baseItem.Command.CancelToken.Cancel();
                                    if (processTask != null)
                                    {
                                        await processTask;
                                    }
                                }
                                ; //consumer makes the user cancel, and then respond with how to unwind.
                        }

                        processTask = baseItem.Process(new CancellationTokenSource(), _toastOnError);
                        await processTask;
                        // Completed is signalled once the command finishes, failed runs included,
                        // since Process catches the command's exceptions.
                        statusVm?.Completed();
                    }
                    else
                    {
                        processTask = baseItem.Process(null, _toastOnError);
                        await processTask;
                        statusVm?.Completed();
                    }

                    statusVm = null;
                }

                data.Clear(); // for large size and number commands, sometimes this is enough to relinquish memory so it can be collected.
                // With _quickOut set no new batch is taken, so the loop ends after this one.
                if (!_quickOut)
                {
                    data = queueToProcess.DequeueAll();
                }
            } while (!_quickOut && data.Any());

            // Perform work to help UI.
            lastFacade?.RequestDirtSweep();
        }
    }
}
