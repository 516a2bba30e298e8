/*
 * Serializes prompting requests from the UI onto one work queue. Each public method of
 * PromptingManager only wraps its arguments in a small packet object and enqueues it. The nested
 * PromptingQueueProcessor then takes the packets in order and forwards them to the single current
 * IPromptWorkflow. Beginning a prompt replaces any active one, adds Enter, Backspace and Escape
 * shortcuts that enqueue end, back-up and cancel packets, and removes the Ctrl+Z and Ctrl+Y
 * shortcuts; the end callback handed to the workflow undoes this. Each change of the current
 * workflow runs a callback that fires ActivePromptUpdated and raises property changes.
 */
using GARSALIA.Core;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;

namespace UI.BusinessLogic.Prompting
{
    public class PromptingManager : GarsaliaLightVmBase, IPromptingManager
    {
        /// <summary>
        /// Shared by the manager, which only enqueues, and the processor, which drains it; it is
        /// also the target of the processor's keyboard shortcuts.
        /// </summary>
        private readonly GarsaliaQueueEx _promptingQueue;
        /// <summary>
        /// Not readonly because OnDispose sets it to null, which is why ActivePrompt and
        /// PromptingActive read it through null-conditional access.
        /// </summary>
        private PromptingQueueProcessor _queueProcessor;
        private readonly EventManager<PromptingEvents> _eventManager;

        public PromptingManager()
        {
            _eventManager = new EventManager<PromptingEvents>(PromptingEvents.LastEvent);

            _promptingQueue = new GarsaliaQueueEx("Prompting") { LatestOnlyTypes = new List<Type> { typeof(MouseLoiterPacket) } };
            // This callback runs whenever the processor sets or clears its workflow, so listeners
            // get the event and property notifications on the thread that made the change, not
            // necessarily the UI thread.
            _queueProcessor = new PromptingQueueProcessor(_promptingQueue, () =>
                {
                    _eventManager.Fire(PromptingEvents.ActivePromptUpdated);
                    RaisePropertyChanged(nameof(PromptingActive));
                    RaisePropertyChanged(nameof(ActivePrompt));
                }
            );
        }

        /// <summary>
        /// Returns null both when no prompt is running and after disposal.
        /// </summary>
        public IPromptWorkflow ActivePrompt => _queueProcessor?.CurrentWorkflow;
        public bool PromptingActive => _queueProcessor?.IsActive ?? false;


        public void OnToyViewModelAddedToFacade(IToyViewModel addedToyVm)
        {
            // The check uses the state at enqueue time; by the time the packet is processed the
            // step may differ, and IsSelectablePacket.Process then leaves the candidate untouched
            // unless the step is a SelectionStep.
            if (PromptingActive == false || _queueProcessor.IsPromptCanceling)
            {
                return;
            }

            // Queue to check candidate item selectable state
            _promptingQueue.Enqueue(new IsSelectablePacket(addedToyVm));
        }

        public void ExitPrompt()
        {
            _promptingQueue.Enqueue(new ExitPromptPacket());
        }

        public EventManager<PromptingEvents> EventManager => _eventManager;
        public void SelectionChanged(IEnumerable<object> selectedObjects, SelectionSource selectionSource)
        {
            _promptingQueue.Enqueue(new PromptingSelectionChangedPacket(selectedObjects, selectionSource));
        }

        public void SetCursor(string dataTemplate)
        {
            _promptingQueue.Enqueue(new SetCursorPacket(dataTemplate));
        }

        public void UpdateCursor(string prompt)
        {
            _promptingQueue.Enqueue(new UpdateCursorPacket(prompt));
        }

        public void MouseEnter(object item, SelectionSource source)
        {
            _promptingQueue.Enqueue(new MouseEnterPacket(item, source));
        }

        public void MouseLoiter(object item, SelectionSource source)
        {
            _promptingQueue.Enqueue(new MouseLoiterPacket(item, source));
        }

        public void MouseLeave(object item)
        {
            _promptingQueue.Enqueue(new MouseLeavePacket(item));
        }

        public void BeginPrompt(IPromptWorkflow prompt)
        {
            _promptingQueue.Enqueue(new BeginPromptPacket(prompt));
        }

        /// <summary>
        /// The returned task does not wait for the cancel to be handled; await
        /// WaitForPromptQueueToCatchUp afterwards if the workflow must already be cancelled.
        /// </summary>
        public async Task CancelPrompt()
        {
            _promptingQueue.Enqueue(new CancelPromptPacket());
        }

        public void BackUpRequested()
        {
            _promptingQueue.Enqueue(new BackupRequestedPacket());
        }

        public void RequestPromptStepEnd()
        {
            _promptingQueue.Enqueue(new RequestEndPacket());
        }

        public void RevalidateSelectableItems()
        {
            _promptingQueue.Enqueue(new RevalidateSelectableItemsPacket());
        }

        /// <summary>
        /// Cancels the active workflow directly rather than through the queue, so it does not wait
        /// behind pending packets; disposal then drains the queue.
        /// </summary>
        public async Task Shutdown()
        {
            if (_queueProcessor.IsActive)
            {
                await _queueProcessor.CurrentWorkflow.OnCancel();
            }

            Dispose();
        }

        protected override void OnDispose()
        {
            // Packets still queued are processed before the processor is torn down, unless the
            // processor is paused.
            if (_queueProcessor.Paused == false)
            {
                _promptingQueue.MarkQueueAndWaitForMarkerToBeProcessed();
            }

            // After this, ActivePrompt is null and PromptingActive is false, and further calls
            // that touch _queueProcessor directly will fail.
            _queueProcessor?.Dispose();
            _queueProcessor = null;
            _eventManager.Dispose();
            base.OnDispose();
        }

        /// <summary>
        /// The marker wait blocks, so it is run on the thread pool; when the processor is paused
        /// the wait is skipped and an empty task is returned instead.
        /// </summary>
        public Task WaitForPromptQueueToCatchUp()
        {
            return _queueProcessor.Paused
                       ? Task.Run(() => { })
                       : Task.Run(() => { _promptingQueue.MarkQueueAndWaitForMarkerToBeProcessed(); });
        }

        /// <summary>
        /// Holds the only copy of the current workflow and applies packets to it one at a time, so
        /// workflow methods are never called concurrently from this queue.
        /// </summary>
        private class PromptingQueueProcessor : GarsaliaQueueProcessor
        {
            private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("PromptingManager");

            private IPromptWorkflow _currentWorkflow;
            private readonly Action _stateChanged;
            private KeyboardShortcut _finishPromptShortcut;
            private KeyboardShortcut _backupPromptShortcut;
            private KeyboardShortcut _cancelPromptShortcut;
            private KeyboardShortcut _undoShortcut;
            private KeyboardShortcut _redoShortcut;
            public bool IsPromptCanceling { get; private set; }

            public PromptingQueueProcessor(GarsaliaQueueEx graphicQ, Action stateChanged)
                : base(graphicQ)
            {
                _stateChanged = stateChanged;
                // The processor starts when it is constructed, so packets enqueued right after the
                // manager is created are handled.
                StartProcessor(ThreadPriority.Normal, true);
            }

            public bool IsActive => _currentWorkflow != null;

            public IPromptWorkflow CurrentWorkflow => _currentWorkflow;

            /// <summary>
            /// Each packet is handled in its own try block, so one failing packet is logged and the
            /// rest of the batch still runs.
            /// </summary>
            public override async Task OnProcessData(List<object> data)
            {
                foreach (var packet in data)
                {
                    try
                    {
                        if (QueueShieldActive)
                        {
                            // Indicates something heavy is about to happen that is frowned upon to
                            // update vision while it's in flight.
                        }
                        else if (packet is ExitPromptPacket)
                        {
                            if (_currentWorkflow != null)
                            {
                                await _currentWorkflow.ExitWorkflow();
                            }
                        }
                        else if (packet is BeginPromptPacket beginPromptPacket)
                        {
                            await HandleBeginPrompt(beginPromptPacket.Prompt);
                        }
                        else if (packet is PromptingSelectionChangedPacket selectionChanged)
                        {
                            // A selection failure cancels the workflow before rethrowing, so the
                            // prompt does not stay active in an unknown state; the outer catch
                            // then logs the error.
                            try
                            {
                                if (_currentWorkflow != null)
                                {
                                    await _currentWorkflow.OnSelection(selectionChanged.SelectedObjects,
                                                                       selectionChanged.SelectionSource);
                                }
                            }
                            catch (Exception e)
                            {
                                await _currentWorkflow.OnCancel();
                                throw;
                            }
                        }
                        else if (packet is BackupRequestedPacket)
                        {
                            try
                            {
                                if (_currentWorkflow != null)
                                {
                                    await _currentWorkflow?.OnBackupRequested();
                                }
                            }
                            catch (Exception e)
                            {
                                await _currentWorkflow.OnCancel();
                                throw;
                            }
                        }
                        else if (packet is RequestEndPacket)
                        {
                            if (_currentWorkflow != null)
                            {
                                await _currentWorkflow.OnRequestCurrentStepEnd();
                            }
                        }
                        else if (packet is CancelPromptPacket)
                        {
                            // The flag is set while canceling, so view models added meanwhile are
                            // not queued for selectability checks.
                            IsPromptCanceling = true;
                            // The finally clears the flag even when OnCancel throws, so later
                            // added view models are checked again.
                            try
                            {
                                await HandleCancelPrompt();
                            }
                            finally
                            {
                                IsPromptCanceling = false;
                            }
                        }
                        else if (packet is MouseEnterPacket hEnter)
                        {
                            _currentWorkflow?.OnHoverEnter(hEnter.Item, hEnter.Source);
                        }
                        else if (packet is MouseLoiterPacket hLoiter)
                        {
                            _currentWorkflow?.OnHoverLoiter(hLoiter.Item, hLoiter.Source);
                        }
                        else if (packet is MouseLeavePacket hLeave)
                        {
                            _currentWorkflow?.OnHoverLeave(hLeave.Item);
                        }
                        else if (packet is UpdateCursorPacket cursorPkt)
                        {
                            _currentWorkflow?.UpdateCursor(cursorPkt.Prompt);
                        }
                        else if (packet is SetCursorPacket templatePkt)
                        {
                            _currentWorkflow?.SetCursor(templatePkt.DataTemplate);
                        }
                        else if (packet is IsSelectablePacket selectablePkt)
                        {
                            // Runs even with no active workflow; Process receives null and does
                            // nothing.
                            selectablePkt.Process(CurrentWorkflow?.CurrentStep);
                        }
                        else if (packet is RevalidateSelectableItemsPacket)
                        {
                            (CurrentWorkflow?.CurrentStep as SelectionStep)?.ValidateSelectableItems();
                        }

                        // Reached by every packet that did not throw, including ones skipped while
                        // the queue shield is active and any that match no branch above.
                        GarsaliaQueue.ProcessQueueMarker(packet);
                    }
                    catch (Exception e)
                    {
                        // Logging is the only handling, so the failure is not reported back to the
                        // caller that enqueued the packet.
                        logger.Error($"Unable to process packet {packet}.", e);
                    }
                }
            }

            /// <summary>
            /// A null prompt is ignored and leaves any active prompt running.
            /// </summary>
            private async Task HandleBeginPrompt(IPromptWorkflow newPrompt)
            {
                if(newPrompt == null)
                {
                    return;
                }

                // If processing a prompt and we get a new prompt, Cancel the first one in favor of new one
                if (IsActive)
                {
                    await HandleCancelPrompt();
                }

                // Assigned only after any previous prompt's cancel has been awaited, so work the
                // old prompt does while cancelling cannot clear the new one.
                _currentWorkflow = newPrompt;
                _stateChanged.Invoke();

                // cancel any poly selection mode
                GarsaliaLightVmBase.Aggregator.GetEvent<PolySelectModeCancel>().Publish(null);

                if (!Globals.InUnitTest)
                {
                    // The shortcuts enqueue packets instead of calling the workflow, so key
                    // presses are ordered with all other prompting input.
                    _finishPromptShortcut = new KeyboardShortcut(
                        () => { queueToProcess.Enqueue(new RequestEndPacket()); }, Key.Enter);
                    _backupPromptShortcut = new KeyboardShortcut(
                        () => { queueToProcess.Enqueue(new BackupRequestedPacket()); }, Key.Back);
                    _cancelPromptShortcut = new KeyboardShortcut(
                        () => { queueToProcess.Enqueue(new CancelPromptPacket()); }, Key.Escape);


                    // The undo and redo shortcuts are kept in fields so the end callback can push
                    // the same instances back.
                    _undoShortcut = KeyboardShortcuts.ApplicationShortcuts.GetShortcut(Key.Z,
                        ModifierKeys.Control, Key.DeadCharProcessed);
                    _redoShortcut = KeyboardShortcuts.ApplicationShortcuts.GetShortcut(Key.Y,
                        ModifierKeys.Control, Key.DeadCharProcessed);
                    KeyboardShortcuts.ApplicationShortcuts.Push(_finishPromptShortcut);
                    KeyboardShortcuts.ApplicationShortcuts.Push(_backupPromptShortcut);
                    KeyboardShortcuts.ApplicationShortcuts.Push(_cancelPromptShortcut);
                    KeyboardShortcuts.ApplicationShortcuts.Remove(_undoShortcut);
                    KeyboardShortcuts.ApplicationShortcuts.Remove(_redoShortcut);
                }

                // The callback passed here is the only place that clears _currentWorkflow; a
                // workflow that never calls it stays active until replaced.
                await _currentWorkflow.Begin(() =>
                    {
                        if (!Globals.InUnitTest)
                        {
                            KeyboardShortcuts.ApplicationShortcuts.Remove(_finishPromptShortcut);
                            KeyboardShortcuts.ApplicationShortcuts.Remove(_backupPromptShortcut);
                            KeyboardShortcuts.ApplicationShortcuts.Remove(_cancelPromptShortcut);
                            KeyboardShortcuts.ApplicationShortcuts.Push(_undoShortcut);
                            KeyboardShortcuts.ApplicationShortcuts.Push(_redoShortcut);
                            _finishPromptShortcut = null;
                            _backupPromptShortcut = null;
                            _cancelPromptShortcut = null;
                            _undoShortcut = null;
                            _redoShortcut = null;
                        }

                        // Clearing the workflow and invoking _stateChanged lets PromptingActive
                        // report false and listeners see ActivePromptUpdated.
                        _currentWorkflow = null;
                        _stateChanged.Invoke();
                    }
                );
            }

            /// <summary>
            /// Only calls OnCancel; clearing the workflow and restoring shortcuts depend on the
            /// workflow invoking the end callback given in Begin.
            /// </summary>
            public async Task HandleCancelPrompt()
            {
                if (_currentWorkflow != null)
                {
                    await _currentWorkflow?.OnCancel();
                }
            }
        }
    }

    /// <summary>
    /// The enumerable is stored as given, so it is read only when the packet is processed on the
    /// queue.
    /// </summary>
    public class PromptingSelectionChangedPacket
    {
        public readonly IEnumerable<object> SelectedObjects;
        public readonly SelectionSource SelectionSource;

        public PromptingSelectionChangedPacket(IEnumerable<object> selectedObjects, SelectionSource selectionSource)
        {
            SelectedObjects = selectedObjects;
            SelectionSource = selectionSource;
        }
    }

    public class ExitPromptPacket
    {
    }

    public class CancelPromptPacket
    {
    }


    /// <summary>
    /// Carries a newly added view model so its IsSelectable flag is set against the step that is
    /// current when the queue reaches it.
    /// </summary>
    public class IsSelectablePacket
    {
        public IsSelectablePacket(IToyViewModel vm)
        {
            Candidate = vm;
        }

        public IToyViewModel Candidate { get; set; }

        /// <summary>
        /// For example, if the current step is a SelectionStep that rejects the candidate,
        /// IsSelectable becomes false; any other step, or null, leaves the flag as it was.
        /// </summary>
        public void Process(IPromptStep step)
        {
            var selStep = step as SelectionStep;
            if (selStep != null)
            {
                Candidate.IsSelectable = selStep.IsSelectable(Candidate);
            }
        }
    }

    public class RevalidateSelectableItemsPacket
    {
    }

    public class SetCursorPacket
    {
        public readonly string DataTemplate;

        /// <summary>
        /// Without an argument the packet names the StandardPromptCursor template.
        /// </summary>
        public SetCursorPacket(string dataTemplate = "StandardPromptCursor")
        {
            DataTemplate = dataTemplate;
        }
    }

    public class UpdateCursorPacket
    {
        public readonly string Prompt;

        public UpdateCursorPacket(string prompt)
        {
            Prompt = prompt;
        }
    }

    public class MouseEnterPacket
    {
        public readonly object Item;
        public readonly SelectionSource Source;
        public MouseEnterPacket(object item, SelectionSource source)
        {
            Item = item;
            Source = source;
        }
    }
    public class MouseLoiterPacket
    {
        public readonly object Item;
        public readonly SelectionSource Source;
        public MouseLoiterPacket(object item, SelectionSource source)
        {
            Item = item;
            Source = source;
        }
    }
    public class MouseLeavePacket
    {
        public readonly object Item;

        public MouseLeavePacket(object item)
        {
            Item = item;
        }
    }

    public class BeginPromptPacket
    {
        public BeginPromptPacket(IPromptWorkflow prompt)
        {
            Prompt = prompt;
        }

        public IPromptWorkflow Prompt { get; }
    }

    public class BackupRequestedPacket
    {
    }

    public class RequestEndPacket
    {
    }
}
