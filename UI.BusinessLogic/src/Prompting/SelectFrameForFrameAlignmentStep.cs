/*
 * Lets the user pick an existing frame and copies that frame's holder into an input bucket that a
 * delegate supplies. Only object selection is allowed, and a candidate must be a FrameToy that is
 * not already in the bucket, either itself or as a counterpart. Pressing Enter with nothing
 * selected deletes every child cubby of the bucket. Neither handler returns follow-up steps.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    /// <summary>
    /// Handles selection of an existing frame, and copies it into the input bucket.
    /// </summary>
    public class SelectFrameForFrameAlignmentStep : SelectionStep
    {
        /// <summary>
        /// The bucket is fetched through this delegate on each use rather than captured once, so
        /// each call sees whatever bucket the delegate returns at that moment.
        /// </summary>
        private readonly Func<InputBucket> _inputBucket;

        public SelectFrameForFrameAlignmentStep(Func<InputBucket> inputBucket) : base(() => Strings.SelectAlignmentFramePrompt)
        {
            _inputBucket = inputBucket;
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        protected override IPromptStep OnMakeCopy()
        {
            // The copy shares the same delegate, so it fills the same bucket as the original.
            return new SelectFrameForFrameAlignmentStep(_inputBucket);
        }

        public override async Task<IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection()
        {
            // All child cubbies of the bucket are deleted in one command, which empties whatever
            // earlier selections copied in.
            var command = new DeleteCommand(Facade, _inputBucket().GetChildCubbies());
            await command.Run();
            return null;
        }

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var candidateToy = toyVmCandidate.GetToy();
            if (!(candidateToy is FrameToy))
                return false;
            // Yield wraps the single bucket as a sequence. This rejects a frame whose counterpart
            // or self is already in it, so the same frame is not copied twice.
            return !AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(_inputBucket().Yield(), candidateToy);
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects,
            SelectionSource selectionSource)
        {
            var bucket = _inputBucket();
            // Only the first selected object is used, and it is assumed to be an IToyViewModel.
            var inputToy = ((IToyViewModel) selectedObjects[0]).GetToy();

            // The toy's first holder is copied, not the toy itself.
            var dropStateCommand = new CopyCommand(Facade, inputToy.GetFirstHolderOfMe().Yield(), bucket, true);
            await dropStateCommand.Run();
            return null;
        }
    }
}
