/*
 * Template for alignment-creation wizards. Each subclass supplies a behavior factory and its own
 * input steps. OnExecute assembles a fixed step sequence around those inputs and starts it through
 * the facade's prompting manager. Later steps reach the alignment through lambdas, because it
 * exists only once AddAlignmentStep has run.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Commands.AlignmentUserActions
{
    public abstract class AlignmentUserActionBase : SubscribingUserAction
    {
        protected override Subscriptions Subscription { get; } = Subscriptions.Prompting | Subscriptions.InstrumentExistenceInFacade;

        /// <summary>
        /// Subclasses append their input steps to the list given here; these run after the property
        /// summary and before instrument selection.
        /// </summary>
        protected abstract void GetAlignmentInputs(AlignmentHolder holder, ref List<IPromptStep> steps);
        /// <summary>
        /// Passed to AlignmentHolder, so each run of OnExecute builds a new behavior from it.
        /// </summary>
        protected Func<AlignmentBehavior> CreateNewAlignmentBehavior { get; }

        protected AlignmentUserActionBase(Func<AlignmentBehavior> alignBehavior)
        {
            CreateNewAlignmentBehavior = alignBehavior;
        }

        protected override async Task OnExecute()
        {
            // Returns without building a workflow when the action cannot execute.
            if (!OnCanExecute()) { return; }

            ToyHolder<Instrument> instrumentHolder = new ToyHolder<Instrument>();
            AlignmentHolder alignmentHolder = new AlignmentHolder(CreateNewAlignmentBehavior, instrumentHolder);

            List<IPromptStep> steps = new List<IPromptStep>
                {
                    new AddAlignmentStep(alignmentHolder),

                    // Alignment summary stuff
                    new ShowToyPropertiesStep(() => (alignmentHolder.Alignment).YieldList()),
                };

            GetAlignmentInputs(alignmentHolder, ref steps);

            // Appended after the subclass inputs, so instrument choice, activation and the
            // measurement target always come last, in that order.
            steps.AddRange(new List<IPromptStep>
                {
                    new SelectInstrumentForAlignmentStep(alignmentHolder),

                    new SetAlignmentActiveStep(() => alignmentHolder.Alignment),

                    new SetFirstInvalidInputAsMeasurementTarget(() => SetOptionalMeasurementTarget(alignmentHolder), () => alignmentHolder.Alignment.GetInstrument(), SetMeasurementTargetIfNotInvalid),
                });

            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, steps, () => MenuTitle));
        }

        /// <summary>
        /// The default returns null, giving the final step no bucket; subclasses override it to
        /// name the bucket whose first invalid input becomes the measurement target.
        /// </summary>
        protected virtual Func<AlignmentHolder, InputBucket> SetOptionalMeasurementTarget => (AlignmentHolder alignmentHolder) => null;
        /// <summary>
        /// Passed unchanged as the third argument of SetFirstInvalidInputAsMeasurementTarget.
        /// </summary>
        protected virtual bool SetMeasurementTargetIfNotInvalid => false;
    }
}
