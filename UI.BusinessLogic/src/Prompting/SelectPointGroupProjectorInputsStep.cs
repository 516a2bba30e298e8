/*
 * A repeating step that fills a construction's input bucket with source points or point groups and
 * an object to project them onto. Candidates must be point groups, points or projection targets,
 * and must not already be in the bucket, either directly or through a counterpart. A projection
 * target is also refused while the bucket holds anything besides points and point groups.
 * OnSelected copies the holder of the first selected toy into the bucket, skipping toys that have
 * no holder. The construction is fetched through the stored delegate on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class SelectPointGroupProjectorInputsStep : SelectionStep
    {
        /// <summary>
        /// Resolved on each call, so the checks and the copy both use the construction's current
        /// input bucket.
        /// </summary>
        private readonly Func<GARSALIA.Data.Metrology.Construction> _pointGroupProjectorFunc ;

        public SelectPointGroupProjectorInputsStep(Func<GARSALIA.Data.Metrology.Construction> ptGroupProjectorFunc)
            : base(()=>Strings.Pick_Source_Points_Point_Groups_Object_to_Project_to)
        {
            _pointGroupProjectorFunc = ptGroupProjectorFunc;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectPointGroupProjectorInputsStep( _pointGroupProjectorFunc);
        }
        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions | AmbiguityResolutionBehavior.ProvidePointGroupAndPointsAsOptions;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions | AmbiguityResolutionBehavior.ProvidePointGroupAndPointsAsOptions;

        protected override bool RepeatAfterSelection => true;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toyCandidate = ((IExposeToy) toyVmCandidate).GetToy();
            // Points and point groups are the sources, and any other accepted type must implement
            // IProjectionTarget.
            if (!(toyCandidate is PointGroupToy) && !(toyCandidate is PointToy) && 
                !(toyCandidate is IProjectionTarget))
                return false;

            var ib = _pointGroupProjectorFunc().GetInputBucket();

            // This applies only to projection targets. Example: if the bucket already holds two
            // PointToys and a plane, a second target is refused because the plane is left after
            // the filter. A PointToy candidate skips this check.
            if (!(toyCandidate is PointGroupToy) && !(toyCandidate is PointToy))
            {
                // GetChildToysAndDrillContainers lists the bucket's contents, and the filter keeps
                // only items that are neither points nor point groups.
                var kids = ib.GetChildToysAndDrillContainers().Where(t => !(t is PointToy) && !(t is PointGroupToy));
                if (kids.Any())
                    return false;
            }
            // The final check refuses a candidate that is already in the bucket directly or
            // through a counterpart, so the same input is not added twice.
            return !AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(new[] { ib }, toyCandidate);
        }


        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects,
                                                                      SelectionSource selectionSource)
        {
            var inputBucket = _pointGroupProjectorFunc().GetInputBucket();
            // Only the first selected object is used, and its holder is what gets copied.
            var cubby = ((IExposeToy)selectedObjects[0]).GetToy().GetFirstHolderOfMe();
            // A toy with no holder is skipped, so nothing is copied and the step still returns
            // null.
            if (cubby != null)
            {
                var cmd = new CopyCommand(Facade, new[] { cubby }, inputBucket);
                await cmd.Run();
            }

            return null;
        }
    }
}
