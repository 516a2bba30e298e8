/*
 * Wraps a task-returning delegate and an optional predicate as a bindable command. Both the
 * binding path and the awaitable path pass through AsyncRunner, so a subclass that overrides it
 * changes both. The object form fixes T to object.
 */
using System;
using System.Threading.Tasks;
using GARSALIA.Logging;
using UI.Interfaces.Commands.Base;

namespace UI.BusinessLogic.ViewModels.Base
{
	/// <summary>
	/// A bindable command whose work is a task. Execute (from a binding) starts the work and logs
	/// its failure; ExecuteAsync lets the caller await it and see the failure.
	/// </summary>
	public class AsyncDelegateCommand<T> : IAsyncCommand<T>
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AsyncDelegateCommand");

		protected Func<T, Task> _execute;
		protected Func<T, bool> _canExecute;

		public AsyncDelegateCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
		{
			_execute = execute;
			_canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged;

		/// <summary>
		/// With no predicate the command can always run.
		/// </summary>
		public bool CanExecute(object parameter) => _canExecute?.Invoke(Cast(parameter)) ?? true;

		public async void Execute(object parameter)
		{
			try
			{
				await ExecuteAsync(Cast(parameter));
			}
			catch (Exception ex)
			{
				logger.Error("Command failed: " + GetType().Name, ex);
			}
		}

		public Task ExecuteAsync(T parameter) => AsyncRunner(parameter);

		/// <summary>
		/// A null delegate gives an already completed task.
		/// </summary>
		protected virtual Task AsyncRunner(T parameter) => _execute?.Invoke(parameter) ?? Task.CompletedTask;

		public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

		/// <summary>
		/// A parameter that is not a T becomes default(T); for T of int, a string parameter arrives
		/// as 0.
		/// </summary>
		private static T Cast(object parameter) => parameter is T t ? t : default;
	}

	public class AsyncDelegateCommand : AsyncDelegateCommand<object>, IAsyncCommand
	{
		public AsyncDelegateCommand(Func<object, Task> execute, Func<object, bool> canExecute = null)
			: base(execute, canExecute)
		{
		}

		/// <summary>
		/// Hides the base method so callers can leave out the parameter.
		/// </summary>
		public new Task ExecuteAsync(object parameter = null) => base.ExecuteAsync(parameter);
	}
}
