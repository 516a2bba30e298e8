/*
 * Defines a menu command that creates a length dimension through a repeating prompt. A
 * ConstructionsCreatedHelper is shared by three places: the create step, which records each
 * construction it adds; the pick step; and the workflow's custom command wrapper. Unless Control
 * is held, one repeating pick step follows the create and properties steps. For each command, the
 * wrapper decides whether to return a wrapped command or null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Prompting;
using UI.Injection;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands.DimensionUserActions
{
    public class AddLinearDimensionUserAction : SubscribingUserAction
    {
        /// <summary>
        /// Unlike the angular helper, this adds only one pick step and passes it the repeating flag
        /// and the helper. The helper defaults to null for callers that do not track created
        /// constructions.
        /// </summary>
        public static void AddInputSteps(System.Func<IEnumerable<Construction>> dimension, ref List<IPromptStep> steps, bool includeClearInputBucketStep, bool repeating,
            ConstructionsCreatedHelper constructionsCreatedHelper = null)
        {
            if (includeClearInputBucketStep)
            {
                steps.Add(new ClearInputBucketStep(() => dimension().Select(c => c.GetInputBucket())));
            }

            steps.Add(new SelectLinearDimensionInputsStep(dimension, () => Strings.Pick_the_first_object_, true, repeating, constructionsCreatedHelper));
        }

        protected override async Task OnExecute()
        {
            var constructionHelper = new ConstructionsCreatedHelper();

            var holder = new ConstructionHolder(() => new DimensionBehaviorLength());

            var steps = new List<IPromptStep>
            {
                new CreateConstructionStep(holder, false, null)
                {
                    // Every construction the step adds is appended here, so
                    // OtherConstructionsCreated can later see it.
                    ConstructionAdded = construction =>
                    {
                        constructionHelper.Constructions.Add(construction);
                    }
                },
                new ShowToyPropertiesStep(() => holder.Toy.YieldList())
            };

            if (!IoC.GetInstance<IKeyboardHelper>().IsModifierKeyPressed(ModifierKeys.Control))
            {
                // The helper's fourth argument is true, so the pick step repeats. Holding Control
                // skips it entirely.
                AddInputSteps(() => holder.Toy.Yield(), ref steps, false, true, constructionHelper);
            }

            var workflow = new PromptWorkflow(Facade, steps, () => Strings.Create_Linear_Dimension)
            {
                CustomCommandWrapper = custom =>
                {
                    // Wraps the command when holder.Toy's input bucket has exactly two children,
                    // or when OtherConstructionsCreated returns true. A null bucket makes the
                    // comparison false. For example, one child and no other constructions gives
                    // null. Tuple items are passed in the order 2, 1, 3.
                    if ((holder.Toy.GetInputBucket()?.Children.Count == 2) || constructionHelper.OtherConstructionsCreated(holder.Toy))
                        return CommandHelper.CreateCommandWithEmptyDo(custom.Item2, custom.Item1, custom.Item3);

                    return null;
                }
            };

            Facade.PromptingManager.BeginPrompt(workflow);
        }

        public override string MenuTitle => Strings.Create_Linear_Dimension;
        public override string IconResource => "LinearDimensionIcon";
        protected override Subscriptions Subscription { get; } = Subscriptions.Prompting;
        public override string Tooltip => Strings.CreateLinearDimensionTooltip;
    }
}
