/*
 * Prompt step that asks for the object defining the center of a circular pattern dimension and
 * copies the pick's first holder into the pattern's origin bucket. It applies the same type rules
 * as the features step: physical, point-reducible, not an angular dimension, with constructions
 * judged by the toy their behavior makes. For duplicates it checks only the features bucket. It
 * does not override RepeatAfterSelection, so the base class default decides whether it repeats.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class CircularPatternDimensionOriginStep : SelectionStep
    {
        protected readonly Func<CircularPatternDimensionToy> _patternToyFunc;

        public CircularPatternDimensionOriginStep(Func<CircularPatternDimensionToy> patternToyFunc) : base(() => Strings.Pick_the_object_defining_the_pattern_center__Enter_to_fit_a_center_from_the_features__)
        {
            _patternToyFunc = patternToyFunc;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new CircularPatternDimensionOriginStep(_patternToyFunc);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        /// <summary>
        /// Same ambiguity flags as the features step, so constructions are treated alike whether
        /// picked as center or as feature.
        /// </summary>
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionAndOutputsAsOptions;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            if (toyVmCandidate == null) return false;

            var toy = toyVmCandidate.GetToy();

            // Runs before the construction is replaced below, so the bucket check sees the
            // candidate itself; anything already a pattern feature cannot be the center.
            if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(_patternToyFunc.Invoke().GetFeaturesBucket().Yield(), toy)) return false;

            // The construction's generated toy stands in only for the type checks that follow.
            if (toy is GeometryConstruction construction)
                toy = construction.Behavior.MakeToy();

            if (!(toy is PhysicalToy physical)) return false;

            if ((toy is AngularDimensionToy)) return false;

            // Tested on the PhysicalToy bound by the pattern match above, which is the same object
            // as the toy checked for being an angular dimension.
            if (!(physical is IPointReducible)) return false;

            return true;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // The selection type is a toyviewmodel only !
            var toyVm = (IToyViewModel)selectedObjects[0];
            // Only the first selected object is used; the cast above assumes it is an
            // IToyViewModel.
            var buck = _patternToyFunc.Invoke().GetOriginBucket();
            var set = toyVm.GetToy().GetFirstHolderOfMe();
            var copyCommand = new CopyCommand(Facade, set.Yield(), buck);
            await copyCommand.Run();

            return null;
        }
    }
}
