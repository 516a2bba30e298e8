/*
 * Provides two menu commands that start a prompt workflow for an angle dimension
 * (DimensionBehaviorAngle). The general command creates the construction and shows its properties.
 * Unless Control is held, it then appends two pick steps through the shared AddInputSteps helper.
 * The cross-section command creates the construction under a cut's features holder and uses pick
 * steps bound to a graphics pane. Each command hands its step list to the facade's prompting
 * manager, and later steps read the ConstructionHolder's toy lazily.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using UI.Injection;
using UI.Interfaces.Graphics;
using UI.Interfaces.UI;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands.DimensionUserActions
{
    public class AddAngularDimensionUserAction : SubscribingUserAction
    {
        /// <summary>
        /// Static so that other callers can build the same pick steps for any constructions. The
        /// delegate is evaluated when each step runs. When includeClearInputBucketStep is true, a
        /// step that clears every construction's input bucket is added first.
        /// </summary>
        public static void AddInputSteps(System.Func<IEnumerable<Construction>> dimension, ref List<IPromptStep> steps, bool includeClearInputBucketStep)
        {
            if (includeClearInputBucketStep)
            {
                steps.Add(new ClearInputBucketStep(() => dimension().Select(c => c.GetInputBucket())));
            }

            // The same step type is added twice, and only the prompt text differs between the
            // first and second pick.
            steps.Add(new SelectAngularDimensionInputsStep(dimension, () => Strings.Pick_the_first_object_));
            steps.Add(new SelectAngularDimensionInputsStep(dimension, () => Strings.Pick_the_second_object_));
        }

        protected override async Task OnExecute()
        {
            // The holder starts empty. The later lambdas read holder.Toy only when their steps
            // run, after CreateConstructionStep.
            var holder = new ConstructionHolder(() => new DimensionBehaviorAngle());

            var steps = new List<IPromptStep>
            {
                new CreateConstructionStep(holder, false, null),
                new ShowToyPropertiesStep(() => holder.Toy.YieldList())
            };

            // Holding Control when the command runs skips the pick steps, so the workflow only
            // creates the dimension and shows its properties. No clear step is requested here.
            if (!IoC.GetInstance<IKeyboardHelper>().IsModifierKeyPressed(ModifierKeys.Control))
            {
                AddInputSteps(() => holder.Toy.Yield(), ref steps, false);
            }

            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, steps, () => Strings.Create_Angular_Dimension));
        }

        public override string MenuTitle => Strings.Create_Angular_Dimension;
        public override string IconResource => "AngularDimensionIcon";
        protected override Subscriptions Subscription { get; } = Subscriptions.Prompting;
        public override string Tooltip => Strings.CreateAngularDimensionTooltip;
    }

    /// <summary>
    /// Cross-section variant of the angular dimension command. The cut toy comes from a delegate
    /// that can be replaced through CutToyFunc.
    /// </summary>
    public class AddCrossSectionAngularDimensionUserAction : SubscribingUserAction
    {
        private readonly IGraphicsPaneViewModel _paneVm;
        public System.Func<CrossSectionCutToy> CutToyFunc { get; set; }

        protected override Subscriptions Subscription { get; } = Subscriptions.Prompting;

        public AddCrossSectionAngularDimensionUserAction(System.Func<CrossSectionCutToy> cutToyFunc, IGraphicsPaneViewModel paneVm)
        {
            CutToyFunc = cutToyFunc;
            _paneVm = paneVm;
        }

        protected override bool OnCanExecute()
        {
            // False when the delegate returns null, through the null-conditional, or when the cut
            // has no features node.
            return CutToyFunc()?.GetFeaturesNode() != null;
        }

        protected override async Task OnExecute()
        {
            var holder = new ConstructionHolder(() => new DimensionBehaviorAngle());

            // The cut is read once, so every step in this workflow uses the same cut even if
            // CutToyFunc changes later.
            var cutToy = CutToyFunc();
            // The construction is created under the first holder of the cut's features node,
            // whereas the general command passes null.
            var steps = new List<IPromptStep>
            {
                new CreateConstructionStep(holder, false, cutToy.GetFeaturesNode().GetFirstHolderOfMe()),
                new SelectCrossSectionAngularDimensionInputsStep(cutToy, () => holder.Toy.Yield(), () => Strings.Pick_the_first_object_, _paneVm),
                new SelectCrossSectionAngularDimensionInputsStep(cutToy, () => holder.Toy.Yield(), () => Strings.Pick_the_second_object_, _paneVm)
            };

            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, steps, () => Strings.Create_Angular_Dimension));
        }

        public override string MenuTitle => Strings.Create_Angular_Dimension;
        public override string IconResource => "AngularDimensionIcon";
        public override string Tooltip => Strings.CreateAngularDimensionTooltip;
    }
}
