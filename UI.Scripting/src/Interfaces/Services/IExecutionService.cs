/*
 * Declares the ExecutionState values published through the event manager, and the contract for a
 * script runner. The runner holds the editable script and its output, and exposes commands to run,
 * debug, cancel and clear. It also has flags for execution and debugging, an async RunScript that
 * takes a debug flag and a facade, and the hosting engine, source and scope.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Scripting.Hosting;
using GARSALIA.Core;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.Scripting.Base;

namespace UI.Scripting.Interfaces.Services
{
    public enum ExecutionState
    {
        Unknown,
        Started,
        Stopped
    }

    public interface IExecutionService : IViewStateAware, INotifyPropertyChanged
    {
        string EditableScript { get; set; }
        string ExecutionOutput { get; set; }

        AsyncDelegateCommand<object> OnExecute { get; }
        ICommand OnDebugExecute { get; }
        ICommand CancelExecution { get; }
        ICommand OnClear { get; }

        ScriptingLanguages SupportedLanguage { get; }
        bool Executing { get; }
        bool DebugExecution { get; }
        bool DebugBreakpointReached { get; set; }

        Task RunScript(bool inDebug, IFacade facade);

        EventManager<ExecutionState> EventManager { get; }

        string FilePath { get; set; }

        ScriptEngine Engine { get; }
        ScriptSource Script { get; }
        ScriptScope Scope { get; }
    }
}
