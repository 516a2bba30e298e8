using System;
using System.Threading.Tasks;
using System.Windows.Input;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Interfaces.UI;

namespace UI.Interfaces;

/// <summary>
/// Defines a view boss that loads and runs scripts against a facade.
/// </summary>
public interface IScriptRunner : IViewBoss, IDisposable, IViewStateAware, IDriveDialog, IRefreshable
{
	/// <summary>
	/// Bindable commands for loading, running and opening the running script.
	/// </summary>
	ICommand OnLoadScript { get; }

	ICommand Run { get; }

	ICommand OpenRunning { get; }

	/// <summary>
	/// Loads the given script and runs it on the given facade.
	/// </summary>
	/// <param name="script">The script.</param>
	/// <param name="facade">The facade.</param>
	/// <returns>The output of the run.</returns>
	Task<string> LoadAndRun(string script, IFacade facade);

	/// <summary>
	/// Path of the currently loaded script file.
	/// </summary>
	string CurrentFile { get; }
}
