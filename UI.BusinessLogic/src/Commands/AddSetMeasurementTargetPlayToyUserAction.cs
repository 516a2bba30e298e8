/*
 * Prompts for a measurement target and adds a set-measurement-target play toy holding it to the
 * active play list. A dedicated select step fills the shared ToyHolder, which the create step then
 * reads.
 */
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddSetMeasurementTargetPlayToyUserAction : UserAction
    {
        public AddSetMeasurementTargetPlayToyUserAction(IFacade facade) : base(facade)
        {
        }

        protected override async Task OnExecute()
        {
            var toyHolder = new ToyHolder<MetrologyBuildingToy>();
            var selectStep = new SelectMeasurementTargetForPlayToyStep(toyHolder);
            var createStep = new CreatePlayToyWithDataStep<PlayMeasurementTarget, MetrologyBuildingToy>(toyHolder, Strings.Set_Measurement_Target);
            // The workflow is started and left running; OnExecute finishes before the user
            // answers.
            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, new List<IPromptStep> { selectStep, createStep }, 
                () => string.Format(Strings.Add_0_Action, Strings.Set_Measurement_Target)));
        }

        protected override bool OnCanExecute()
        {
            return Facade.PlayToysManager.ActivePlayList != null;
        }

        public override string MenuTitle => Strings.Set_Measurement_Target;

        public override int Priority => 951;
    }
}
