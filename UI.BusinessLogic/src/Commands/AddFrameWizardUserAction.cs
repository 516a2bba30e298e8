/*
 * Builds a frame by prompting the user through a six-step workflow. The steps create a frame
 * construction, show its properties, and fill its primary, secondary and origin buckets from axes
 * in that order. A last step then marks the first invalid input as the measurement target. The
 * construction holder makes the toy from a FrameWizardBehavior factory, and each step reads the
 * toy from the holder when it runs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Runs the Frame Wizard command.
    /// </summary>
    public class AddFrameWizardUserAction : SubscribingUserAction
    {
        public override string MenuTitle => Strings.Construct_Frame;
        public override string Tooltip => Strings.AddFrameWizardTooltip;

        /// <summary>
        /// Unlike the other display properties, this value is set once when the action is
        /// constructed and is not recomputed.
        /// </summary>
        public override string IconResource { get; } = "FrameIcon";
        protected override Subscriptions Subscription => Subscriptions.Prompting;

        protected override async Task OnExecute()
        {
            var constructionHolder = new ConstructionHolder(() => new FrameWizardBehavior());
            var steps = new List<IPromptStep>()
            {
                new CreateConstructionStep(constructionHolder, false),
                new ShowToyPropertiesStep(() => constructionHolder.Toy.YieldList()),
                new SelectInputsForFrameFromAxesStep(() => constructionHolder.Toy, () => constructionHolder.Toy.GetPrimaryBucket(), () => Strings.SelectPrimaryFeaturesPrompt),
                new SelectInputsForFrameFromAxesStep(() => constructionHolder.Toy, () => constructionHolder.Toy.GetSecondaryBucket(), () => Strings.SelectSecondaryFeaturesPrompt),
                new SelectInputsForFrameFromAxesStep(() => constructionHolder.Toy, () => constructionHolder.Toy.GetOriginBucket(), () => Strings.SelectTertiaryFeaturePrompt),
                new SetFirstInvalidInputAsMeasurementTarget(() => constructionHolder.Toy.GetInputBucket(), () => Facade.InstManager.PrimaryHudModel?.Toy),
            };

            // A separate FrameWizardBehavior is created only to read its DescriptiveName for the
            // formatted title.
            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, steps, () => string.Format(Strings.Create__0_, new FrameWizardBehavior().DescriptiveName)));
        }
    }
}
