/*
 * Groups the Python tooling in one view-model: the constructor builds a PythonShaper and gives
 * that same shaper, with the breakpoint service, to a PythonExecutionService. It also creates a
 * separate PythonInterpreter.
 */
using UI.BusinessLogic.ViewModels.Base;
using UI.Scripting.Services;
using UI.Scripting.Shapers;

namespace UI.Scripting.Base
{
    public class PythonLanguageHelper : ViewModelBase
    {
        public PythonLanguageHelper(Interfaces.Services.IBreakpointMarkerService service) : base(true, true, true, true, null)
        {
            Shaper = new PythonShaper();
            // Shaper is typed as the interface, so it is cast back to PythonShaper here.
            ExecutionService = new PythonExecutionService((PythonShaper)Shaper,service);
            Interpreter = new Interpreters.PythonInterpreter();
        }

        public Interfaces.Services.IExecutionService ExecutionService { get; private set; }
        public Interfaces.Services.ILanguageInterpreter Interpreter { get; private set; }
        public Interfaces.Services.ILanguageShaper Shaper { get; private set; }
    }

}
