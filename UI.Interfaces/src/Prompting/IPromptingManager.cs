/*
 * Declares the facade's prompting contract. BeginPrompt hands over a workflow, and the mouse,
 * selection, back-up and step-end calls pass user input to the active one. Most of these return
 * void, so WaitForPromptQueueToCatchUp is the point a caller can await when it needs that input
 * handled. CancelPrompt and Shutdown can be awaited too.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using UI.Interfaces.Data;

namespace UI.Interfaces.Prompting
{
    /// <summary>
    /// The facade's prompting manager (UI.BusinessLogic.Prompting.PromptingManager): runs one prompt
    /// workflow at a time and queues the user's input for it.
    /// </summary>
    public interface IPromptingManager
    {
        IPromptWorkflow ActivePrompt { get; }
        bool PromptingActive { get; }
        void OnToyViewModelAddedToFacade(IToyViewModel addedToyVm);
        void ExitPrompt();
        /// <summary>
        /// ActivePromptUpdated and ActiveStateChanged share one PromptingEvents value, so listeners
        /// keyed on either receive the same events.
        /// </summary>
        EventManager<PromptingEvents> EventManager { get; }
        void SelectionChanged(IEnumerable<object> selectedObjects, SelectionSource selectionSource);
        void SetCursor(string dataTemplate);
        void UpdateCursor(string prompt);
        void MouseEnter(object item, SelectionSource source);
        void MouseLoiter(object item, SelectionSource source);
        void MouseLeave(object item);
        void BeginPrompt(IPromptWorkflow prompt);
        Task CancelPrompt();
        void BackUpRequested();
        void RequestPromptStepEnd();
        void RevalidateSelectableItems();
        Task Shutdown();
        Task WaitForPromptQueueToCatchUp();
    }
}
