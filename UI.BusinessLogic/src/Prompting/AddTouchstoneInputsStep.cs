/*
 * A repeating step that adds drift-check references to a point group measurement's touchstone
 * bucket. Candidates must be points, point groups, spheres or input buckets, and must not already
 * be in that bucket, either directly or through a counterpart. OnSelected copies the holder of the
 * first selected toy into the bucket. The holder may be null, and in that case nothing is copied.
 * The measurement is fetched through the stored delegate on each call.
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
    public class AddTouchstoneInputsStep : SelectionStep
    {
        /// <summary>
        /// Copies made by OnMakeCopy share this delegate, so every copy targets the measurement it
        /// returns.
        /// </summary>
        private readonly Func<PointGroupMeasurement> _ptGroupMeasurementFunc;

        public AddTouchstoneInputsStep(Func<PointGroupMeasurement> ptGroupMeasurementFunc)
            : base(()=>Strings.SelectDriftCheckReferencesPrompt)
        {
            _ptGroupMeasurementFunc = ptGroupMeasurementFunc;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddTouchstoneInputsStep( _ptGroupMeasurementFunc);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions | AmbiguityResolutionBehavior.ProvidePointGroupAndPointsAsOptions;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions | AmbiguityResolutionBehavior.ProvidePointGroupAndPointsAsOptions;

        protected override bool RepeatAfterSelection => true;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toyCandiate = ((IExposeToy) toyVmCandidate).GetToy();
            // Any candidate outside these four toy types is refused before the bucket lookup.
            if (!(toyCandiate is PointToy) && !(toyCandiate is PointGroupToy) && !(toyCandiate is SphereToy) && 
                !(toyCandiate is InputBucket))
                return false;

            // The touchstone bucket is read afresh, so a reference copied in by an earlier
            // selection is refused afterwards and cannot be added twice.
            return !AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(new[] { _ptGroupMeasurementFunc().GetTouchstoneBucket() }, 
                toyCandiate);
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects,
                                                                      SelectionSource selectionSource)
        {
            // Only the first selected object is used, and it must implement IExposeToy.
            Toy toy = ((IExposeToy) selectedObjects[0]).GetToy();
            var cubby = toy.GetFirstHolderOfMe();
            // A toy with no holder is skipped silently; the step still returns null, as it does
            // when a copy runs.
            if (cubby != null)
            {

                var cmd = new CopyCommand(Facade, new[] {cubby},
                    _ptGroupMeasurementFunc().GetTouchstoneBucket());
                await cmd.Run();
            }

            return null;
        }
    }
}
