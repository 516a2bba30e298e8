using System.Threading.Tasks;
using System.Windows.Input;

namespace UI.Interfaces.Commands.Base;

public interface IAsyncCommand<in TArg> : ICommand
{
	/// <summary>
	/// Executes the command, a hook was provided for async searching...right now does didly.
	/// </summary>
	Task ExecuteAsync(TArg parameter);

	/// <summary>
	/// Lets callers ask bound controls to re-query CanExecute.
	/// </summary>
	void RaiseCanExecuteChanged();
}
