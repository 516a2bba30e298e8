/*
 * Fills either the reference (nominal) or the actual input bucket of a best-fit alignment, chosen
 * by a constructor flag. The step repeats after each selection so several inputs can be added.
 * Point-reducible items and drillable containers are accepted, but not if they or their
 * counterparts are already in either bucket. This keeps one item from acting as both reference and
 * actual. Confirming with nothing selected, while the chosen bucket is empty and has no pending
 * play target, creates a measurement target instead.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using GARSALIA.Geometry;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class SelectBestFitInputsStep : SelectionStep
    {
        private readonly Func<Alignment> _bestFitAlignmentFunc;
        /// <summary>
        /// True targets the nominal (reference) bucket and false targets the actual bucket. This
        /// also picks the prompt text in the constructor.
        /// </summary>
        private readonly bool _nominalBucket;

        public SelectBestFitInputsStep(Func<Alignment> bestFitAlignmentFunc, bool nominalBucket) : base(() => nominalBucket ? Strings.BestFitReferencesPrompt : Strings.BestFitActualsPrompt)
        {
            _bestFitAlignmentFunc = bestFitAlignmentFunc;
            _nominalBucket = nominalBucket;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectBestFitInputsStep(_bestFitAlignmentFunc, _nominalBucket);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes
        {
            get
            {
                return SelectionManager.SelectionModes.Object;
            }
        }

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors
        {
            get { return AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions | AmbiguityResolutionBehavior.ProvidePointGroupAndPointsAsOptions; }
        }

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors
        {
            get { return AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions | AmbiguityResolutionBehavior.ProvidePointGroupAndPointsAsOptions; }
        }

        protected override bool RepeatAfterSelection
        {
            // Keeps the step active after each selection, so inputs accumulate one at a time.
            get { return true; }
        }

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();

            if (!(toy is IPointReducible) && !(toy is IDrillableContainer)) return false;

            var alignment = _bestFitAlignmentFunc();

            var nominalBucket = alignment.GetNominalInputBucket();
            var actualBucket = alignment.GetActualInputBucket();
            // Both buckets are checked whatever the value of _nominalBucket, so an item already
            // used on either side is rejected.
            if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(new List<InputBucket> { nominalBucket, actualBucket }, toy)) return false;

            return true;
        }

        public override async Task<IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection()
        {
            var alignment = _bestFitAlignmentFunc();
            var bucket = _nominalBucket ? alignment.GetNominalInputBucket() : alignment.GetActualInputBucket();
            // Acts only when the bucket has no children and the play-toy manager has no next
            // target for it. This avoids creating a second target.
            if (bucket.Children.Count == 0 && Facade.PlayToysManager.GetNextPlayToyForData(bucket) == null)
            {
                await new AddPlayMeasurementTargetCommand(Facade, bucket).Run();
                if (!_nominalBucket)
                {
                    // For the actual side, the alignment's instrument is also aimed at the actual
                    // bucket, so measurement can start there.
                    await new SetMeasurementTargetCommand(Facade, alignment.GetInstrument(), alignment.GetActualInputBucket()).Run();
                }
            }
            return null;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // The accessor is called at selection time, so the step follows the alignment's
            // current buckets.
            var bucket = _nominalBucket ? _bestFitAlignmentFunc().GetNominalInputBucket() : _bestFitAlignmentFunc().GetActualInputBucket();
            // Without a bucket there is nowhere to copy, so the selection is ignored.
            if (bucket == null) return null;
            var holder = ((IToyViewModel)selectedObjects[0]).GetToy().GetFirstHolderOfMe();

            // Copies the holder of the first selected toy, not the toy itself.
            var cmd = new CopyCommand(Facade, new[] { holder }, bucket);

            await cmd.Run();

            return null;
        }
    }
}
