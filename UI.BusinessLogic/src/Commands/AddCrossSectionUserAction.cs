/*
 * Creates a cross-section analysis through a five-step prompt workflow. The steps create the
 * analysis, show its properties, select the nominal, add actuals, and then add cutting planes.
 * Each step after the first reads the analysis from the shared ToyHolder through a lambda, so it
 * resolves the toy that the add step created. The steps run in list order, so the nominal is
 * chosen before actuals and planes are attached.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddCrossSectionUserAction : SubscribingUserAction
    {
        public override string MenuTitle => Strings.Create_Cross_Section_Analysis;
        public override string IconResource => "CrossSectionIcon";
        public override string Tooltip => Strings.AddCrossSectionTooltip;

        protected override Subscriptions Subscription => Subscriptions.Prompting;

        protected override async Task OnExecute()
        {
            var toyHolder = new ToyHolder<CrossSectionAnalysis>();
            var crossSectionCmd = new CreateCrossSectionCommand(Facade);


            var addStep = new AddToyStep<CrossSectionAnalysis>(() => crossSectionCmd, toyHolder);
            var viewProp = new ShowToyPropertiesStep(() => toyHolder.Toy.Yield());
            var selectNominal = new SelectCrossSectionNominalStep(() => toyHolder.Toy, true);
            // This step receives the toy through YieldList, unlike the properties step, which uses
            // Yield.
            var addActuals = new AddActualsForCrossSectionStep(() => toyHolder.Toy.YieldList());
            var addPlanes = new AddPlanesToCrossSectionStep(() => toyHolder.Toy);
            var steps = new List<IPromptStep>
            {
                addStep,
                viewProp,
                selectNominal,
                addActuals,
                addPlanes
            };

            // The title is the fixed localized string, which is the same one MenuTitle returns.
            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, steps, () => Strings.Create_Cross_Section_Analysis));
        }
    }
}
