/*
 * Starts a prompt workflow that ends by creating and showing a watch window over one shared list
 * of projection targets. When Alt is held outside unit tests, the list is filled at once from the
 * context toys and no selection step is added. Otherwise a selection step comes first and the
 * window step follows it in the same list. Both steps get the same list instance, so the window
 * step sees whatever is in the list when it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using UI.BusinessLogic.Prompting;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddWatchWindowUserAction : SubscribingUserAction
    {
        protected override async Task OnExecute()
        {
            // Passed to both steps and read by the prompt text lambda, so all of them must see
            // this one instance.
            var projectionHolder = new List<IProjectionTarget>();
            // The prompt text is rebuilt from the list's current count each time it is asked for;
            // with three targets, for example, the second format string receives 3.
            var selectionStep = new SelectIProjectionTargetStep(projectionHolder,
                () => !projectionHolder.Any()
                    ? String.Format(Strings.AddWatchWindowPromptNothingSelectedFormatString, Strings.SelectItemsToWatch)
                    : String.Format(Strings.AddWatchWindowPromptFormatString, Strings.SelectItemsToWatch, projectionHolder.Count));

            var createWindowStep = new CreateAndShowWatchWindowStep(projectionHolder);

            var stepList = new List<IPromptStep>();

            // The unit-test check comes first, so the keyboard helper is never resolved while
            // tests run.
            if (!Globals.InUnitTest && IoC.GetInstance<IKeyboardHelper>().IsModifierKeyPressed(ModifierKeys.Alt))
            {
                projectionHolder.AddRange(GetProjectionTargets(Facade));
            }
            else
            {
                stepList.Add(selectionStep);
            }

            stepList.Add(createWindowStep);

            var workflow = new PromptWorkflow(Facade, stepList, () => Strings.Add_Watch_Window);
            Facade.PromptingManager.BeginPrompt(workflow);
        }

        public override string MenuTitle => Strings.Open_Watch_Window_Tooltip;
        public override string Tooltip => Strings.Open_Watch_Window_Tooltip;

        private List<IProjectionTarget> GetProjectionTargets(IFacade facade)
        {
            var toys = new List<Toy>();
            foreach (var toy in ContextToys)
            {
                if (toy is Construction construction)
                    toys.Add(construction.GetNominal() ?? construction.GetComputedNominal() ?? construction.GetActual());
                else
                    toys.Add(toy);
            }

            // A Construction is replaced by its nominal, then its computed nominal, then its
            // actual, whichever is first non-null. OfType drops nulls and any toy that is not a
            // projection target, and Distinct collapses duplicates, such as two constructions
            // yielding the same nominal.
            return toys.OfType<IProjectionTarget>().ToList().Distinct().ToList();
        }

        public override string IconResource { get; } = "WatchWindowIcon";
        protected override Subscriptions Subscription { get; } = Subscriptions.Prompting;
    }
}
