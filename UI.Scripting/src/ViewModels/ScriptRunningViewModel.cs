/*
 * Pane that follows an execution service handed to it, such as the one the script editor passes
 * on, and shows whether its script is running. It registers for the service's Started and Stopped
 * events, and when either fires it updates the status text and re-evaluates its cancel and
 * clear-output commands.
 */
using Prism.Commands;
using System;
using System.Windows.Input;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Scripting.Interfaces.Services;

namespace UI.Scripting.ViewModels
{
	public class ScriptRunningViewModel : PaneViewModelBase
	{
		public ScriptRunningViewModel(IFacade facade) : base(facade, false, false, false)
		{
			LastCompletedCommand = "";
		}

		public IExecutionService ExecutionService
		{
			get => _service;
			set
			{
				// Null and the current service are ignored. Old registrations are released before
				// subscribing to the new service, so only one service drives the pane, and the
				// status is set at once from the service's current state.
				if (_service == value || value == null)
					return;
				_service = value;

                _executionStartedEventToken?.Dispose();
                _executionStoppedEventToken?.Dispose();
				_executionStartedEventToken = _service.EventManager.Register(ExecutionState.Started,
				() =>
				{
					UpdateLastCompletedCommand(false);
				}
				);

                _executionStoppedEventToken = _service.EventManager.Register(ExecutionState.Stopped,
                () =>
                {
                    UpdateLastCompletedCommand(true);
                }
                );
				UpdateLastCompletedCommand(!_service.Executing);
				RaisePropertyChanged(nameof(ExecutionService));
			}
		}

        /// <summary>
        /// Drops both event registrations so the service no longer calls into this pane.
        /// </summary>
        protected override void OnDispose()
        {
            _executionStartedEventToken?.Dispose();
			_executionStoppedEventToken?.Dispose();
			base.OnDispose();
        }


        /// <summary>
        /// Created once and cached, and enabled only while the service is executing.
        /// </summary>
        public ICommand OnCancelExecution => _cancelExecution ?? (_cancelExecution = new DelegateCommand(() => ExecutionService?.CancelExecution.Execute(null), ()=>ExecutionService?.Executing == true));

		/// <summary>
		/// Enabled by the script text being non-blank, not by the output.
		/// </summary>
		public ICommand OnClearOutput => _clearOutput ?? (_clearOutput = new DelegateCommand(() =>
		{
			if (ExecutionService != null) ExecutionService.ExecutionOutput = "";
		}, () => !string.IsNullOrWhiteSpace(ExecutionService?.EditableScript)));

		private void UpdateLastCompletedCommand(bool completed)
		{
			// On stop only the cancel command is re-evaluated; on start both commands are.
			if (completed)
			{
				LastCompletedCommand = Strings.Execution_completed_;
				_title = Strings.Paused;
                _cancelExecution?.RaiseCanExecuteChanged();
            }
			else
			{
				LastCompletedCommand = Strings.Executing_script__;

				_title = Strings.Running;
                _clearOutput?.RaiseCanExecuteChanged();
                _cancelExecution?.RaiseCanExecuteChanged();
            }
		}

        private string _title = Strings.Paused;
        public string LastCompletedCommand
		{
			get => _lastCompletedCommand;
			set
			{
				if (value == _lastCompletedCommand)
					return;
				_lastCompletedCommand = value;
				RaisePropertyChanged(nameof(LastCompletedCommand));
			}
		}

		private IDisposable _executionStartedEventToken;
		private IDisposable _executionStoppedEventToken;
		private IExecutionService _service;
        private DelegateCommand _cancelExecution;
		private DelegateCommand _clearOutput;
        private string _lastCompletedCommand;
    }
}
