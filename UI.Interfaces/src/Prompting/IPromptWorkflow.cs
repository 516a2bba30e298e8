/*
 * Declares one prompt workflow. Begin starts it, and the On methods feed it selections, hovers,
 * back-up and cancel requests. StepCompleted hands it the steps that follow, and ExitWorkflow ends
 * it. Progress is published through EventManager as WorkflowState values.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.Interfaces.Prompting
{
    /// <summary>
    /// A run of prompt steps the user goes through (UI.BusinessLogic.Prompting.PromptWorkflow), fed by
    /// the prompting manager with selections, hovers, back-ups and cancels.
    /// </summary>
    public interface IPromptWorkflow
    {
        IPromptStep CurrentStep { get; set; }
        /// <summary>
        /// Name is a function, so its text is produced each time it is asked for rather than fixed
        /// once.
        /// </summary>
        Func<string> Name { get; }
        void DoWhenEnded(Action action);
        AsyncEventManager<WorkflowState> EventManager { get; }
        Task ExitWorkflow();
        Task Begin(Action whenDone = null);
        Task OnCancel();
        void OnHoverEnter(object item, SelectionSource source);
        void OnHoverLoiter(object item, SelectionSource source);
        void OnHoverLeave(object item);
        Task OnBackupRequested();
        Task Reset();
        Task OnSelection(IEnumerable<object> items, SelectionSource source);
        Task OnRequestCurrentStepEnd();
        void UpdateCursor(string cursorPacketPrompt);
        void SetCursor(string cursorPacketPrompt = null);
        Task StepCompleted(IEnumerable<IPromptStep> successiveSteps);
        /// <summary>
        /// The wrapper receives the collected commands, the facade and a string function as one
        /// tuple, and returns the single command that stands for them.
        /// </summary>
        Func<(List<ICommandBase>, IFacade, Func<string>), ICommandBase> CustomCommandWrapper { get; set; }
    }
}
