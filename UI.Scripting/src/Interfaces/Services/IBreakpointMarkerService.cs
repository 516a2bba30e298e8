/*
 * Debugger contract: step and continue commands, marker creation over a text span, stop and debug
 * flags, and a terminate-at-break event.
 */
using System.Windows.Input;
using IronPython.Runtime.Exceptions;

namespace UI.Scripting.Interfaces.Services
{
    public interface IBreakpointMarkerService
    {
        /// <summary>
        /// Matches the IronPython trace callback signature and returns the delegate to use for
        /// further tracing.
        /// </summary>
        TracebackDelegate OnEngineTrace(TraceBackFrame frame, string result, object payload);

        string BaseString { get; set; }

        ICommand OnStepIn { get; }
        ICommand OnStepOut { get; }
        ICommand OnStepOver { get; }
        ICommand OnContinue { get; }

        object Create(int startOffset, int length);

        bool ScriptStopRequested { get; set; }
        bool CanDebug { get; }

        event System.EventHandler ScriptReadyToTerminateAtBreak;

        IExecutionService ExecutionService { get; set; }

        ILanguageShaper Shaper { get; set; }
    }
}
