/*
 * Starts a prompt that creates a length dimension under a cross-section cut's features node and
 * lets the user pick its inputs on that cut. OnCanExecute checks that the cut and its features
 * node exist. OnExecute builds a holder and a create step that records each new construction in a
 * shared helper, then adds one pick step on the same cut. A custom wrapper then decides whether
 * the prompt's work becomes a command.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using UI.Localization;
using UI.Interfaces.Graphics;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands.DimensionUserActions
{
    public class AddCrossSectionLinearDimensionUserAction : SubscribingUserAction
    {
        private readonly IGraphicsPaneViewModel _paneVm;
        /// <summary>
        /// Settable, and called on every check and execution, so the cut is read fresh each time
        /// rather than fixed at construction.
        /// </summary>
        public System.Func<CrossSectionCutToy> CutToyFunc { get; set; }

        protected override Subscriptions Subscription { get; } = Subscriptions.Prompting;

        public AddCrossSectionLinearDimensionUserAction(System.Func<CrossSectionCutToy> cutToyFunc, IGraphicsPaneViewModel paneVm)
        {
            CutToyFunc = cutToyFunc;
            _paneVm = paneVm;
        }

        /// <summary>
        /// False when the function returns null or the cut has no features node, because OnExecute
        /// dereferences both without checking.
        /// </summary>
        protected override bool OnCanExecute()
        {
            return CutToyFunc()?.GetFeaturesNode() != null;
        }

        protected override async Task OnExecute()
        {
            // Collects every construction the prompt creates, so the command wrapper can tell
            // whether anything beyond the dimension was made.
            var constructionHelper = new ConstructionsCreatedHelper();
            var holder = new ConstructionHolder(() => new DimensionBehaviorLength());

            // Read once so the create step and the pick step work on the same cut, even if the
            // function would later return another.
            var cutToy = CutToyFunc();
            var steps = new List<IPromptStep>
            {
                new CreateConstructionStep(holder, false, cutToy.GetFeaturesNode().GetFirstHolderOfMe())
                {
                    // The dimension itself is recorded here too; OtherConstructionsCreated is
                    // given holder.Toy so it can be told apart.
                    ConstructionAdded = construction =>
                    {
                        constructionHelper.Constructions.Add(construction);
                    }
                },
                new SelectCrossSectionLinearDimensionInputsStep(cutToy, () => holder.Toy.Yield(), () => Strings.Pick_the_first_object_, true, constructionHelper, _paneVm)
            };

            var workflow = new PromptWorkflow(Facade, steps, () => Strings.Create_Linear_Dimension)
            {
                CustomCommandWrapper = (custom) =>
                {
                    // The prompt's work is kept as a command only if the dimension got both inputs
                    // or other constructions were created; otherwise the wrapper returns null.
                    if ((holder.Toy.GetInputBucket()?.Children.Count == 2) || constructionHelper.OtherConstructionsCreated(holder.Toy))
                        return CommandHelper.CreateCommandWithEmptyDo(custom.Item2, custom.Item1, custom.Item3);

                    return null;
                }
            };

            Facade.PromptingManager.BeginPrompt(workflow);
        }

        public override string MenuTitle => Strings.Create_Linear_Dimension;
        public override string IconResource => "LinearDimensionIcon";
        public override string Tooltip => Strings.CreateLinearDimensionTooltip;
    }
}
