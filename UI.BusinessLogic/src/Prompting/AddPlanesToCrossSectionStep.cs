/*
 * A repeating step that copies picked planes into the section-plane input bucket of a
 * cross-section analysis. IsSelectable limits candidates to PlaneToy instances that are not
 * already in that bucket, either directly or through a counterpart. OnSelected copies the holder
 * of the selected plane into the bucket. The analysis is fetched through the stored delegate on
 * every call, so both methods see its current bucket.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class AddPlanesToCrossSectionStep : SelectionStep
    {
        /// <summary>
        /// Copies made by OnMakeCopy share this delegate, so they all work on whatever analysis it
        /// returns.
        /// </summary>
        private readonly Func<CrossSectionAnalysis> _crossSection;

        public AddPlanesToCrossSectionStep(Func<CrossSectionAnalysis> crossSection)
            : base(()=>Strings.Select_Plane_to_Create_New_Cross_Section_Cut)
        {
            _crossSection = crossSection;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddPlanesToCrossSectionStep(_crossSection);
        }
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => 
            AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => 
            AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        protected override bool RepeatAfterSelection => true;

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toyCandidate = ((IExposeToy) toyVmCandidate).GetToy();
            // Any toy that is not a PlaneToy is refused before the bucket is consulted.
            if (!(toyCandidate is PlaneToy))
                return false;

            // The bucket is read afresh each time, so a plane copied in by an earlier selection is
            // refused afterwards and cannot be added twice.
            return !AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(new[] { _crossSection().GetSectionPlaneInputBucket() },
                toyCandidate);
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects,
                                                                      SelectionSource selectionSource)
        {
            // The holder of the first selected plane is what gets copied, not the plane toy
            // itself.
            var toy = ((IExposeToy) selectedObjects[0]).GetToy().GetFirstHolderOfMe();
            var ptsInputBucket = _crossSection().GetSectionPlaneInputBucket();

            // CopyCommand places a copy of the holder into the section-plane input bucket, which
            // is how the new cut's plane reaches the analysis.
            var cmd = new CopyCommand(Facade, new[] { toy }, ptsInputBucket);
            await cmd.Run();

            return null;
        }
    }
}
