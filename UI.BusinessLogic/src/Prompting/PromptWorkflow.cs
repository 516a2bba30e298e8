using GARSALIA.Core;
using GARSALIA.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Commands;
using UI.Interfaces.Managers;
using UI.Interfaces.Prompting;
using UI.Localization;

namespace UI.BusinessLogic.Prompting
{
    /// <summary>
    /// Runs a queue of prompt steps one at a time, records the undoable commands each step ran so
    /// backing up, cancelling and resetting can undo them, and routes hover and selection input to
    /// the active step.
    /// </summary>
    public class PromptWorkflow : GarsaliaLightVmBase, IPromptWorkflow
    {
        /// <summary>
        /// Command runner for this workflow; it files each successful undoable command under the
        /// step that was current when it finished.
        /// </summary>
        private class PromptCommandRunner : QueuedCommandRunner
        {
            private PromptWorkflow _promptWorkflow;

            public PromptCommandRunner(PromptWorkflow workflow) : base(true)
            {
                _promptWorkflow = workflow;
            }

            public override async Task Run(ICommandBase cmd)
            {
                await base.Run(cmd);

                // Only commands that succeeded and can be undone are recorded, so backing up never
                // tries to undo a failed or one-way command.
                if (cmd.LastResult && cmd.CanUndo)
                {
                    // Assumes CurrentStep is set and was registered by the CurrentStep setter; a
                    // command finishing with no active step would fail this lookup.
                    _promptWorkflow._commandsPerStep[_promptWorkflow.CurrentStep].Add(cmd);
                }

                // A command can change which items remain valid picks, so the selection step
                // rechecks its selectable items after every run.
                var selStep = _promptWorkflow.CurrentStep as SelectionStep;
                selStep?.ValidateSelectableItems();
            }

            public override bool CanRun(ICommandBase cmd)
            {
                // Nothing in this workflow should trigger a display mode command because they aren't undoable...
                // also, allowing a display mode command to run tanks fps performance because graphics need an update.
                if (_disposed || cmd is SetDisplayModeCommand)
                {
                    return false;
                }

                return true;
            }
        }

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("PromptingManager");

        /// <summary>
        /// Convenience overload for a workflow with a single step.
        /// </summary>
        public PromptWorkflow(IFacade facade, IPromptStep step, Func<string> name = null)
            : this(facade, step.YieldList(), name)
        {
        }
        
        /// <summary>
        /// Compiled out of non-DEBUG builds; the message delegate is never evaluated there.
        /// </summary>
        [Conditional("DEBUG")]
        private void Log(Func<string> msg)
        {
            logger.Debug(msg());
        }

        /// <summary>
        /// Undoable commands each executed step ran, in run order; backing up and resetting undo
        /// them from the end.
        /// </summary>
        private readonly GarsaliaThreadSafeDictionary<IPromptStep, GarsaliaThreadSafeList<ICommandBase>> _commandsPerStep = new GarsaliaThreadSafeDictionary<IPromptStep, GarsaliaThreadSafeList<ICommandBase>>();
        /// <summary>
        /// Steps that have become current, in the order they started, used to walk back to earlier
        /// steps.
        /// </summary>
        private readonly HashSet<IPromptStep> _executedSteps = new HashSet<IPromptStep>();
        private readonly QueuedCommandRunner _commandRunner;
        /// <summary>
        /// Steps still to run; the top is the next one, so lists are pushed in reverse to keep
        /// their given order.
        /// </summary>
        private readonly PromptStack _promptSteps = new PromptStack();
        private readonly IFacade _facade;
        private readonly HashSet<Action> _onEnded = new HashSet<Action>();
        private Action _whenDone;

        /// <summary>
        /// Outputs all the steps left in the prompt queue, for debug purposes.
        /// </summary>
        /// <returns></returns>
        private class PromptStack : Stack<IPromptStep>
        {
            public override string ToString()
            {
                var s = "Prompt steps in queue:\\n";
                foreach (var step in this)
                {
                    s += $"{step}\n";
                }

                return s;
            }
        }



        private IPromptStep _activeStep;
        public IPromptStep CurrentStep
        {
            get { return _activeStep; }
            set
            {
                // Setting the same step again is ignored, so it is not re-registered and its
                // command list is not replaced.
                if (_activeStep == value) return;

                // proxy backup requests to the currently active step so we can clean up any commands it may have (like a pseudo-takeover on a drawn group)
                if (_activeStep != null) _activeStep.UndoProxy = null;

                _activeStep = value;

                if (_activeStep != null)
                {
                    var stepCmds = new GarsaliaThreadSafeList<ICommandBase>();
                    // Each activation gets a fresh command list; the undo proxy below captures
                    // this same list so it removes from the right one.
                    _commandsPerStep.SafeAdd(_activeStep, stepCmds);
                    _executedSteps.Add(_activeStep);
                    _activeStep.UndoProxy = async cmd =>
                    {
                        await _commandRunner.Undoer.UndoCommands(cmd.Yield());
                        if (stepCmds.Contains(cmd))
                        {
                            stepCmds.Remove(cmd);
                        }
                    };

                    // keep any mousedover objects that happened before the step is determined.
                    // in cases where the step needs a mousedover object to put itself into intermediate selection mode, it will be gone by the time the user moves and clicks the mouse.
                    // this technically should never be the case for SelectionSource.TreeView because we hand it the tree node.
                    if (_mousedOver != null)
                    {
                        if (_activeStep is SelectionStep selStep)
                        {
                            // A selection step receives the hover that happened before it became
                            // active, so a click without a further mouse move still has a target.
                            selStep.CurrentMouseOver = _mousedOver;
                        }
                        else
                        {
                            // Non-selection steps cannot use the hover, so its highlight is
                            // cleared and it is dropped rather than handed to a later step.
                            if (_mousedOver.Item is IToyViewModel toyVm)
                            {
                                toyVm.SetGraphicallyHighlighted(false);
                            }

                            _mousedOver = null;
                        }
                    }
                }

                RaisePropertyChanged(nameof(CurrentStep));
            }
        }

        public Func<string> Name { get; }

        /// <summary>
        /// Registers an action for when the workflow ends; on an already disposed workflow it runs
        /// at once and is also added to the set.
        /// </summary>
        public void DoWhenEnded(Action action)
        {
            if (_disposed)
            {
                logger.Warn("Workflow already disposed!!");
                action();
            }

            _onEnded.Add(action);
        }

        private readonly AsyncEventManager<WorkflowState> _eventManager = new AsyncEventManager<WorkflowState>(WorkflowState.Ended);

        /// <summary>
        /// Event manager for status changes for this prompt while the prompt is in progress (basically, this won't work after its disposed!)
        /// </summary>
        public AsyncEventManager<WorkflowState> EventManager => _eventManager;

        /// <summary>
        /// Copies of the steps are kept as pristine templates for Reset; null steps are skipped and
        /// an empty list is rejected.
        /// </summary>
        public PromptWorkflow(IFacade facade, IEnumerable<IPromptStep> stepUnos, Func<string> name = null)
        {
            _facade = facade;
            Name = name;

            _commandRunner = new PromptCommandRunner(this);

            // make sure not to alter the client caches with this operation
            var steps = stepUnos as IList<IPromptStep> ?? stepUnos.ToList();

            _pristineSteps = new ReadOnlyCollection<IPromptStep>(steps.Where(s => s != null).Select(s => s.Duplicate()).ToList());
            // Reached only after the duplicate pass above, so a null argument fails there before
            // this check runs.
            if (stepUnos == null || !steps.Any())
            {
                throw new ArgumentNullException(nameof(stepUnos), @"Prompt created with nothing to do!");
            }

            // Pushed in reverse so the first given step ends up on top and runs first.
            foreach (var step in steps.Where(s => s != null).Reverse())
            {
                _promptSteps.Push(step);
            }
        }

        public async Task ExitWorkflow()
        {
            // Emptying the queue first makes CompleteActiveStep end the workflow instead of
            // starting another step.
            _promptSteps.Clear();
            await CompleteActiveStep(null);
        }

        /// <summary>
        /// Intrinsic prompt execution loop.  Each prompt pass should include at least one pre-clustered set cluster of prompts to be delivered to the prompt in the order given.
        /// Note that prompt chaining can also occur, so a control object may change the prompt chain we pass in right now and this execution loop needs to be able to detect and continue.
        /// </summary>
        /// <param name="whenDone"></param>
        /// <returns></returns>
        public async Task Begin(Action whenDone = null)
        {
            // The runner is added to the facade only once, so Reset calling Begin again does not
            // register it twice.
            if (_runnerCleaner == null)
            {
                _runnerCleaner = _facade.AddRunner(_commandRunner);
            }

            // Stored so Cleanup can restore the user's selection after prompting.
            _selectionBeforePromptingStarted = _facade.SelectionManager.GetCurrentSelectionHolder();

            await EventManager.Fire(WorkflowState.Started, null);
            _whenDone = whenDone;
            if (_onStepComplete == null)
            {
                _onStepComplete = async s => await CompleteActiveStep(s);
            }

            if (_promptSteps.Any())
            {
                CurrentStep = _promptSteps.Pop();
                await CurrentStep.Begin(_facade, _onStepComplete);
                await EventManager.Fire(WorkflowState.StepStarted, CurrentStep);
            }
            else
            {
                _whenDone?.Invoke();
                await Cleanup();
            }
        }

        /// <summary>
        /// Releases control of the currently active step and any workflow steps that were active on this prompt since the running of Begin.
        /// </summary>
        public async Task OnCancel()
        {
            Injector.GetInstance<ICursorManager>().ClearCursorOverride();

            // Steps are undone newest first, in reverse of the order they ran.
            foreach (var step in _executedSteps.Reverse().ToList())
            {
                step.Undo();
            }

            var undos = _commandRunner.Undoer.Undos.Select(c => c.Command).Reverse().ToList();
            // A caller-supplied wrapper may replace the default undo; it is handed the recorded
            // commands newest first.
            var undo = CustomCommandWrapper?.Invoke((undos, _facade, () => undos.First().Description));
            if (undo == null)
            {
                // by default, undo all undo-able commands this prompt ran
                while (_commandRunner.Undoer.CanUndo)
                {
                    await _commandRunner.Undoer.UndoLast.ExecuteAsync(null);
                }
            }
            else
            {
                // or... DO something else
                await undo.Undo();
            }

            // Clearing the history and queue before completing makes CompleteActiveStep take the
            // end-of-workflow path.
            _executedSteps.Clear();
            _promptSteps.Clear();
            await CompleteActiveStep(null);
        }

        /// <summary>
        /// This maintains the most appropriately hovered object in the prompt loop.  If another prompt step is chained, the same object will be routed to the next prompt step which may imply a different behavior.
        /// </summary>
        public void OnHoverEnter(object item, SelectionSource source)
        {
            if (CurrentStep is SelectionStep selectionStep)
            {
                selectionStep.OnHoverEnter(item, source);
            }

            // Stored even without a selection step, so the CurrentStep setter can hand it to the
            // next step.
            _mousedOver = new SelectionStep.MouseOverDetails(item, source);
        }

        /// <summary>
        /// Loiter events are immediately followed by hover enter events, so we don't sustain the mousedover item.
        /// </summary>
        public void OnHoverLoiter(object item, SelectionSource source)
        {
            if (CurrentStep is SelectionStep selectionStep)
            {
                selectionStep.OnHoverLoiter(item, source);
            }

            _mousedOver = new SelectionStep.MouseOverDetails(item, source);
        }

        /// <summary>
        /// Pitch the mousedover item so we don't continually use old data.
        /// </summary>
        /// <param name="item"></param>
        public void OnHoverLeave(object item)
        {
            if (CurrentStep is SelectionStep selectionStep)
            {
                selectionStep.OnHoverLeave(item);
            }

            _mousedOver = null;
        }

        /// <summary>
        /// This takes care of the one case where the contract on IPromptWorkflow does something that I don't like very much, but workarounding it would be more hassle than its worth.
        /// </summary>
        public async Task OnBackupRequested()
        {
            if (CurrentStep == null)
            {
                return;
            }

            var stepCmds = _commandsPerStep[CurrentStep];

            // Nothing to back up to when no other executed step needs input and the current step
            // ran no commands.
            if (!(_executedSteps.Any(
                    s => s != CurrentStep && 
                         s is SelectionStep selectionStep && 
                         selectionStep.RequiresInput) ||
                stepCmds.Any()))
            {
                return;
            }

            // if the step is a selection step with numerous undoable selections, then maybe this should be smarter to remove the last selected object if there is one 
            var undoJustOneCommand = CurrentStep is SelectionStep selStep && selStep.UndoOneCommandAtATime && _commandsPerStep[selStep].Count > 1;
            await ClearAndResetStep(CurrentStep, undoJustOneCommand);
            if (undoJustOneCommand)
            {
                return;
            }

            var active = CurrentStep;
            CurrentStep = null;
            // Walks back through executed steps until it reaches a selection step that needs
            // input, requeueing each one passed over as a fresh duplicate.
            do
            {
                _executedSteps.Remove(active);
                _commandsPerStep.SafeRemove(active);
                // Only non-copy steps are requeued, which keeps copies from piling up as
                // duplicates of duplicates.
                if (!active.IsCopy)
                {
                    _promptSteps.Push(active.Duplicate());
                }

                active = _executedSteps.LastOrDefault();
                if (active == null)
                {
                    // Having no earlier step to return to restarts the whole workflow.
                    await Reset();
                    return;
                }

                await ClearAndResetStep(active, false);
            } while (!(active is SelectionStep s) || !s.RequiresInput);

            // roll back the size of the prompt steps list and execute again
            await CompleteActiveStep(active.Yield());
        }

        private async Task ClearAndResetStep(IPromptStep step, bool undoJustOneCommand)
        {
            if (!undoJustOneCommand)
            {
                step.Cleanup();
                step.Undo();
            }

            // clean up all commands to undo for this step
            var cmds = _commandsPerStep[step];
            var currentCmdCount = cmds.Count;
            // Walks the command list from the end, so with undoJustOneCommand only the newest
            // command is undone; for example with 3 commands only index 2 is undone.
            for (var i = currentCmdCount - 1; i >= (undoJustOneCommand ? currentCmdCount - 1 : 0); i--)
            {
                await _commandRunner.Undoer.UndoCommands(cmds[i].Yield());
                cmds.RemoveAt(i);
            }
        }

        /// <summary>
        /// Removes any commands for steps completed, and then restarts this workflow.
        /// </summary>
        public async Task Reset()
        {
            // reusable prompts (pristine steps) are duplicated by the workflow once they're executed.  since we need to restart the execution, we need to put back original workflow prompts (undo all and push them).
            foreach (var step in _executedSteps.Reverse())
            {
                step.Cleanup();
                step.Undo();
                await _commandRunner.Undoer.UndoCommands(_commandsPerStep[step]);
            }

            // The queue is rebuilt from the pristine copies, with no leftovers from the run being
            // reset.
            _promptSteps.Clear();

            // make sure to not alter the client's cached prompt instances
            var pristines = _pristineSteps.ToList();
            // Reversed so that pushing leaves the first pristine step on top.
            pristines.Reverse();

            foreach (var step in pristines)
            {
                _promptSteps.Push(step);
            }

            _commandsPerStep.Clear();
            _executedSteps.Clear();
            // Cleared so the following Begin registers the first step again.
            CurrentStep = null;

            // well this is weird.  this undo should push everything we undo back onto the redo stack... but when we redo again and then go to undo, we'll not be able to.
            await _commandRunner.Undoer.UndoCommands(
                _commandRunner.Undoer.Undos.Select(u => u.Command));

            await Begin(_whenDone);
        }

        /// <summary>
        /// Completes a typical selection step with selected items.
        /// </summary>
        /// <param name="items"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public async Task OnSelection(IEnumerable<object> items, SelectionSource source)
        {
            if (items == null)
            {
                return;
            }

            if (!(CurrentStep is SelectionStep step))
            {
                return;
            }

            // Multi-select steps only gather picks here; they finish through
            // OnRequestCurrentStepEnd.
            if (step.AllowMultipleSelection)
            {
                step.OnIntermediateSelection(items.ToList(), source);
            }
            else
            {
                await step.Selected(items, source);
            }
        }

        /// <summary>
        /// This is for highlighted and selected items and is initiated by the UI when the selected item list has multiple entries.
        /// Because the prompt step controls the disambiguation on multiple selection, it needs to take care of the ambiguity resolution.
        ///
        /// Note there is no current case where a multi-selection doesn't involve "adding" the item and the item is known to be a child.
        /// If, for instance someone wants to transform an entire drawn group (which is quite possible), we'd maintain a hierarchical
        /// set of toys and select all children commensurable with the last selected item.
        /// </summary>
        public async Task OnRequestCurrentStepEnd()
        {
            if (CurrentStep == null)
            {
                return;
            }

            // Ending a multi-select step combines component and tree view selections, and falls
            // back to a no-selection confirm only when both are empty.
            if (CurrentStep is SelectionStep step && step.AllowMultipleSelection)
            {
                // multiple selection can take the local selection as well as the global selection into account (just in case there was a drawn group, for instance, that happened to be selected because we only select these VMs in the treeview.)

                // normally selected, but also with --old-- contextual help about bounding areas.
                var objs = new List<object>();

                // always take the users' current selection first
                objs.AddRange(_facade.SelectionManager.CurrentComponentSelection);

                // I've seen this fire when right clicking to cancel... hopefully its harmless.
                objs.AddRange(AmbiguityResolver.BoilMultiSelection(_facade.SelectionManager.SelectedToyViewModels, SelectionSource.TreeView, step.CurrentSettings, step.IsSelectable));

                if (objs.Any())
                {
                    await step.Selected(objs, SelectionSource.TreeView);

                    return;
                }
            }

            var steps = await CurrentStep.PromptConfirmedWithNoSelection();
            await CompleteActiveStep(steps);
        }

        public void UpdateCursor(string cursorPacketPrompt)
        {
            if (CurrentStep is SelectionStep step)
            {
                step.UpdateCursor(cursorPacketPrompt);
            }
        }

        public void SetCursor(string cursorPacketPrompt = null)
        {
            if (CurrentStep is SelectionStep step)
            {
                step.SetCursor(cursorPacketPrompt);
            }
        }

        public async Task StepCompleted(IEnumerable<IPromptStep> successiveSteps)
        {
            await CompleteActiveStep(successiveSteps);
        }

        public Func<(List<ICommandBase>, IFacade, Func<string>), ICommandBase> CustomCommandWrapper { get; set; }

        public async Task WrapPromptOperationForUndo()
        {
            if (_runnerCleaner != null)
            {
                await _runnerCleaner.EmptyCommands(Name, true, true, CustomCommandWrapper);
            }
        }

        /// <summary>
        /// Completes the current step, added successive steps to the prompt queue, and begins the next step 
        /// </summary>
        /// <param name="steps"></param>
        /// <returns></returns>
        private async Task CompleteActiveStep(IEnumerable<IPromptStep> steps)
        {
            CurrentStep?.Cleanup();
            await EventManager.Fire(WorkflowState.StepCompleted, CurrentStep);
            if (steps != null)
            {
                // Successor steps are pushed in reverse so they run in the given order, ahead of
                // anything already queued.
                foreach (var step in steps.Where(s => s != null).Reverse())
                {
                    _promptSteps.Push(step);
                }
            }

            if (!_promptSteps.Any())
            {
                // Once the queue is empty, the step commands are wrapped into one undo entry and
                // the workflow cleans itself up.
                _whenDone?.Invoke();
                await WrapPromptOperationForUndo();

                await Cleanup();
            }
            else
            {
                CurrentStep = _promptSteps.Pop();

                await CurrentStep.Begin(_facade, _onStepComplete);
                await EventManager.Fire(WorkflowState.StepStarted, CurrentStep);
            }
        }

        private async Task Cleanup()
        {
            _promptSteps.Clear();

            foreach (var toy in _facade.AllToyViewModelsOfType<VectorGroupToyViewModel>().ToList())
            {
                toy.VectorHighlightList.Clear();
            }

            foreach (var toyVm in _facade.AllToyViewModels)
            {
                toyVm.IsSelectable = true;
            }

            _facade.CadHelper.Cleanup();
            _facade.RequestGraphicsUpdateForAllObjects();
            _commandsPerStep.Clear();
            _executedSteps.Clear();

            Injector.GetInstance<ICursorManager>().ClearCursorOverride();
            await _facade.SelectionManager.SetSelection(_selectionBeforePromptingStarted);

            // Each ended action runs in its own try, so one throwing does not stop the rest or the
            // Ended event.
            foreach (var a in _onEnded)
            {
                try
                {
                    a?.Invoke();
                }
                catch (Exception ex)
                {
                    logger.Error("On prompt ended action threw exception", ex);
                }
            }

            // Dispose lets things know that they can treat this workflow's Disposal as a signal to complete.
            // 
            // This should be last thing to occur in the cleanup operation because it is a common cue for views and
            // controllers using this workflow to complete their own operation on same.
            try
            {
                await EventManager.Fire(WorkflowState.Ended, null);
            }
            catch (Exception ex)
            {
                logger.Error("Handler for the workflow's Disposed event threw exception", ex);
            }

            EventManager.Dispose();
            Dispose();
        }

        /// <summary>
        /// async void, so Dispose returns before the runner cleanup finishes.
        /// </summary>
        protected override async void OnDispose()
        {
            if (_runnerCleaner != null)
            {
                await _runnerCleaner.Cleanup(false, Name, true);
            }
        }

        private readonly ReadOnlyCollection<IPromptStep> _pristineSteps;
        private Func<IEnumerable<IPromptStep>, Task> _onStepComplete;
        private IRunnerCleaner _runnerCleaner;
        private ISelectionHolder _selectionBeforePromptingStarted;

        private SelectionStep.MouseOverDetails _mousedOver;
    }
}
