using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.Interfaces.Prompting
{
    /// <summary>
    /// One step of a prompt workflow (UI.BusinessLogic.Prompting.PromptStepBase): begun with the facade
    /// and a callback that takes the steps to follow; undone, cleaned up, copied for a reset.
    /// </summary>
    public interface IPromptStep
    {
        Func<ICommandBase, Task> UndoProxy { get; set; }
        void Undo();
        IPromptStep MakeCopy();
        IPromptStep Duplicate();
        bool IsCopy { get; set; }
        Task Begin(IFacade facade, Func<IEnumerable<IPromptStep>, Task> stepComplete);
        void Cleanup();
        Task<IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection();
    }
}
