/*
 * A toggle button that starts a prompt workflow when switched on and turns itself back off when
 * that workflow ends. The prompting manager is fetched through a delegate on every use. A
 * registration on the manager's event manager re-raises IsEnabled and the command's can-execute on
 * any prompting event, so the button is disabled while a prompt is active. Turning State on calls
 * BeginPromptMode, which either hands the workflow to the manager or, when there is none, flips
 * State back off. The registration token is released in OnDispose.
 */
using System;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Prompting;
using UI.Settings;

namespace UI.BusinessLogic.DisplayProperties
{ 
    public class PromptToggleButtonValue : ToggleButtonValue
    {
        protected Func<IPromptingManager> _manager;
        /// <summary>
        /// True only while CancelPrompt is awaited; the State setter ignores every assignment made
        /// in that window.
        /// </summary>
        protected bool _canceling;
        private IDisposable _token;
        protected Func<bool> _internalCheck;
        public Func<IPromptWorkflow> Workflow { get; set; }

        public PromptToggleButtonValue(Func<IPromptingManager> manager, Func<string> label, Func<string> buttonLabel, DisplayPropertyTooltip tooltip = DisplayPropertyTooltip.None, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Left)
            :base(label, buttonLabel, tooltip, horizontalAlignment)
        {
            _manager = manager;
            ListenForPrompting();
            // The button is disabled whenever the manager reports an active prompt; a null manager
            // counts as inactive.
            _internalCheck = () => _manager()?.PromptingActive != true;
        }

        /// <summary>
        /// Any earlier registration is disposed first, so repeated calls do not stack handlers; if
        /// the manager delegate returns null, no handler is registered.
        /// </summary>
        public void ListenForPrompting()
        {
            var x = _manager();
            _token?.Dispose();
            _token = x?.EventManager.Register(PromptingEvents.Any,
                () =>
                {
                    RaisePropertyChanged(nameof(IsEnabled));
                    _executeCommand?.RaiseCanExecuteChangedOnUi();
                });
        }

        public override bool State
        {
            get { return _state; }
            set
            {
                if (_canceling)
                    return;
                if (value == _state) return;

                _state = value;
                StateChanged?.Invoke(_state);
                RaisePropertyChanged(nameof(State));

                // Unlike the base setter, this runs no user-click command. Switching on goes
                // straight to the prompt, and switching off does nothing more here.
                if(_state)
                    BeginPromptMode();
            }
        }


        public override AsyncDelegateCommand ExecuteCommand
        {
            get
            {
                if (_executeCommand == null)
                {
                    // The command is created once, on first access; executing it flips State, and
                    // its can-execute follows IsEnabled.
                    _executeCommand = new AsyncDelegateCommand(async _ =>
                    {
                        State = !State;
                    }, _ => IsEnabled);
                }
                return _executeCommand;
            }
        }
        public override bool IsEnabled 
        {
            get
            {
                // The ?? operators bind tighter than the conditional. With a prompt active the
                // result is false; otherwise EnabledCheck decides, and it counts as true when
                // unset.
                return _internalCheck?.Invoke() ?? true ? EnabledCheck?.Invoke() ?? true : false;
            }
            set { } // IsEnabled for this class is supplanted by the EnabledCheck
        }

        protected virtual async void BeginPromptMode()
        {
            var manager = _manager();

            var workflow = Workflow?.Invoke();

            // Skipped during refresh, so a State read back from data does not start a prompt.
            if (!InRefresh && _state)
            {
                if (workflow == null)
                {
                    // With no workflow to run, the button is switched back off at once.
                    State = false;
                    return;
                }
                // The callback is attached before BeginPrompt, so the button returns to off once
                // the workflow ends.
                workflow.DoWhenEnded(() => State = false);
                manager?.BeginPrompt(workflow);
            }
            else if (workflow != null && manager != null && !InRefresh && (_state == false) &&( manager.ActivePrompt == workflow))
            {
                // Cancels only when this workflow is the manager's active prompt; _canceling stops
                // State assignments made during the await from being applied.
                _canceling = true;
                await manager.CancelPrompt();
                _canceling = false;
            }
        }

        protected override void OnDispose()
        {
            _token?.Dispose();
            base.OnDispose();
        }
    }
}
