/*
 * Menu action that needs prompting and CAD in the facade. It opens a prompt workflow whose first
 * step asks the user to pick CAD toys for multi-feature extraction, starting with an empty
 * selection, and returns once the prompt has begun.
 */
namespace UI.BusinessLogic.Commands
{
    using System.Threading.Tasks;
    using Base;
    using Interfaces.Data;
    using Interfaces.Prompting;
    using Localization;
    using Prompting;

    public class ExtractMultipleFeaturesFromCadUserAction : SubscribingUserAction
    {
        protected override Subscriptions Subscription => Subscriptions.Prompting | Subscriptions.CadExistenceInFacade;

        protected override async Task OnExecute()
        {
            var selectCadStep = new SelectCadForMultipleFeatureExtractionStep(new System.Collections.Generic.List<GARSALIA.Data.Metrology.CADToy>(), true);
            var wf = new PromptWorkflow(this.Facade, selectCadStep, () => Strings.Select_CAD);
            this.Facade.PromptingManager.BeginPrompt(wf);
        }

        public override string MenuTitle => Strings.ExtractMultipleFeaturesFromCadText;
        public override string Tooltip => Strings.Extract_Multiple_CAD_Features_Tooltip;

        public override string IconResource { get; } = "ExtractMultiFeaturesIcon";   

    }
}
