/*
 * Runs a prompt wizard that creates a frame-to-frame alignment and gathers its inputs. Holders are
 * filled as steps run, and every later step reaches the alignment through a lambda so it reads the
 * holder only at run time. The workflow is handed to the facade's prompting manager, titled with
 * MenuTitle.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands.AlignmentUserActions
{
    public class AddFrameAlignUserAction : SubscribingUserAction
    {
        protected override Subscriptions Subscription { get; } = Subscriptions.Prompting | Subscriptions.InstrumentExistenceInFacade;

        protected override async Task OnExecute()
        {
            ToyHolder<Instrument> instrumentHolder = new ToyHolder<Instrument>();
            // The factory lambda is passed rather than an instance, and the instrument holder is
            // shared with the alignment holder so instrument selection is tied to the alignment
            // being built.
            AlignmentHolder alignmentHolder = new AlignmentHolder(() => new AlignmentFrameToFrame(), instrumentHolder);

            // Order matters: AddAlignmentStep must run first, because each later lambda
            // dereferences alignmentHolder.Alignment. In this wizard the instrument is chosen and
            // the alignment set active before any feature inputs are picked. The three selection
            // steps fill the frame construction's primary, secondary and origin buckets in that
            // order. The last step points measurement at the first invalid input across the whole
            // input bucket, passing false for its final flag.
            List<IPromptStep> steps = new List<IPromptStep>
                {
                    new AddAlignmentStep(alignmentHolder),

                    new SelectInstrumentForAlignmentStep(alignmentHolder),

                    // Alignment summary stuff
                    new ShowToyPropertiesStep(() => (alignmentHolder.Alignment).YieldList()),
                    new SetAlignmentActiveStep(() => alignmentHolder.Alignment),

                    new SelectInputsForFrameFromAxesStep(
                        () => alignmentHolder.Alignment.GetFrameConstruction(),
                        () => alignmentHolder.Alignment.GetFrameConstruction().GetPrimaryBucket(),
                        () => Strings.SelectPrimaryFeaturesPrompt),
                    new SelectInputsForFrameFromAxesStep(
                        () => alignmentHolder.Alignment.GetFrameConstruction(),
                        () => alignmentHolder.Alignment.GetFrameConstruction().GetSecondaryBucket(),
                        () => Strings.SelectSecondaryFeaturesPrompt),
                    new SelectInputsForFrameFromAxesStep(
                        () => alignmentHolder.Alignment.GetFrameConstruction(),
                        () => alignmentHolder.Alignment.GetFrameConstruction().GetOriginBucket(),
                        () => Strings.SelectTertiaryFeaturePrompt),

                    new SetFirstInvalidInputAsMeasurementTarget(() => alignmentHolder.Alignment.GetFrameConstruction().GetInputBucket(), () => alignmentHolder.Alignment.GetInstrument(), false),
                };

            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, steps, () => MenuTitle));
        }

        public override string MenuTitle => Strings.Add_Frame_Alignment;

        public override string IconResource => "FrameToFrameAlignmentIcon";

        public override string Tooltip => Strings.AddFrameAlignmentTooltip;
    }
}
