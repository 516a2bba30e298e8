/*
 * Creates a report from the menu. With Control held, it runs CreateReportCommand directly on the
 * context cubbies, waits for building changes to settle, then shows the new report on a background
 * task. Otherwise it starts a three-step prompt workflow: create the report, show its properties,
 * then add items to its section. The steps share one ToyHolder, through which the later steps
 * reach the report.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using UI.Injection;
using UI.Localization;
using UI.BusinessLogic.Commands;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    #region PromptCube
    /// <summary>
    /// Creates a new report in the building.
    /// </summary>
    public class CreateReportUserAction : SubscribingUserAction
    {
        public override string IconResource { get; } = "ReportToyIcon";
        public override string MenuTitle
        {
            get { return Strings.Create_Report; }
        }
        public override string Tooltip
        {
            get { return Strings.CreateReportTooltip; }
        }

        protected override Subscriptions Subscription { get; } = Subscriptions.Prompting;

        protected override async Task OnExecute()
        {
            bool bOverride = false;
            // The keyboard helper is resolved only outside unit tests, so tests always take the
            // prompting path.
            if (!Globals.InUnitTest)
                bOverride = IoC.GetInstance<IKeyboardHelper>().IsModifierKeyPressed(ModifierKeys.Control);

            if (bOverride)
            {
                var cmd = new CreateReportCommand(Facade, ContextCubbies);
                await cmd.Run();

                // Waiting lets the command's building changes be processed before the report is
                // shown.
                await Facade.WaitForBuildingChangeQueueToCatchUp();

                // The task is not awaited, so OnExecute returns without waiting for the report
                // display to finish.
                Task.Run(() => ShowReportUserAction.ShowReportForToys((cmd.FirstNewCubbyCreated.Data as ReportToy).Yield()));
            }
            else
            {

                ToyHolder<ReportToy> holder = new ToyHolder<ReportToy>();

                // No cubbies are passed here; items are chosen later by addItemStep.
                CreateReportCommand cmd = new CreateReportCommand(Facade);
                AddToyStep<ReportToy> reportStep = new AddToyStep<ReportToy>(() => cmd, holder);

                // These steps read holder.Toy inside lambdas, so the report is looked up when each
                // step runs rather than when the step is built.
                ShowToyPropertiesStep reportProps = new ShowToyPropertiesStep(() => holder.Toy.YieldList());

                AddItemToReportStep addItemStep = new AddItemToReportStep(() => holder.Toy.GetSpecificSingleChild<ReportSectionToy>());

                // The list order sets the step order, so the properties and add-item steps come
                // after the step that creates the report.
                Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, new List<IPromptStep> { reportStep, reportProps, addItemStep }, () => Strings.Create_Report));
            }
        }
    }
    #endregion
}
