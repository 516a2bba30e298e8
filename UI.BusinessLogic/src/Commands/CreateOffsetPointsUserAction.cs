/*
 * Runs a one-step prompt workflow for making offset points alongside a view model window. It
 * invokes the completion callback once that window's Show task finishes. Ending the workflow
 * forces the window closed, which ties the window's lifetime to the prompt.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels;
using UI.Interfaces.Prompting;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Creates Offset Points on ppoints or cpoints selected
    /// </summary>
    public class CreateOffsetPointsUserAction : UserAction
    {
        private CreateOffsetPointsViewModel _vm;
        private Action _onActionCompleted;

        public CreateOffsetPointsUserAction(Action onActionCompleted)
        {
            _onActionCompleted = onActionCompleted;
        }

        protected override async Task OnExecute()
        {
            _vm = new CreateOffsetPointsViewModel();
            var step = new MakeOffsetPointFromSelectionStep(_vm);
            var workflow = new PromptWorkflow(Facade, new List<IPromptStep>() { step }, () => Strings.Make_Offset_Points);
            // Registered before the prompt begins, so the view model is closed whenever the
            // workflow ends.
            workflow.DoWhenEnded(() => _vm.ForceClose());
            Facade.PromptingManager.BeginPrompt(workflow);

            await _vm.Show();

            // The callback may be null, and it runs only after Show has completed.
            _onActionCompleted?.Invoke();
        }

        public override string MenuTitle => Strings.Make_Offset_Points;
    }
}
