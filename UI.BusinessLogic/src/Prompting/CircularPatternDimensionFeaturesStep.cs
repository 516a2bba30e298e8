/*
 * Prompt step that repeatedly collects the features of a circular pattern dimension, copying each
 * accepted pick into the pattern's features bucket. A construction candidate is judged by the toy
 * its behavior produces, so it counts as the geometry it would create. The pattern toy is reached
 * through a delegate on each use. Both the origin and features buckets are checked, so a pick
 * already used in either is refused. The cross-section subclass reuses this logic and adds a
 * location filter.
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
    public class CircularPatternDimensionFeaturesStep : SelectionStep
    {
        /// <summary>
        /// Protected so the cross-section subclass can hand the same delegate to its copies.
        /// </summary>
        protected readonly Func<CircularPatternDimensionToy> _patternToyFunc;

        public CircularPatternDimensionFeaturesStep(Func<CircularPatternDimensionToy> patternToyFunc) : base(() => Strings.Pick_the_pattern_features)
        {
            _patternToyFunc = patternToyFunc;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new CircularPatternDimensionFeaturesStep(_patternToyFunc);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        /// <summary>
        /// Basic prompting assumes constructions, while advanced prompting offers both the
        /// construction and its outputs as options.
        /// </summary>
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionAndOutputsAsOptions;

        protected override bool RepeatAfterSelection
        {
            get { return true; }
        }

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();

            // MakeToy builds a toy from the behavior only to test its type; the bucket checks
            // below still use the original candidate.
            var resultingToy = toy is GeometryConstruction construction ? construction.Behavior.MakeToy() : toy;

            if (!(resultingToy is PhysicalToy)) return false;

            if (!(resultingToy is IPointReducible)) return false;

            // Angular dimensions are excluded even though they pass the physical and
            // point-reducible tests.
            if ((resultingToy is AngularDimensionToy)) return false;

            // A pick already serving as the pattern origin cannot also be a feature, and a feature
            // cannot be added twice.
            if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(_patternToyFunc.Invoke().GetOriginBucket().Yield(), toy)) return false;

            if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(_patternToyFunc.Invoke().GetFeaturesBucket().Yield(), toy)) return false;

            return true;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // The selection type is a toyviewmodel only !
            var toyVm = (IToyViewModel)selectedObjects[0];
            var buck = _patternToyFunc.Invoke().GetFeaturesBucket();
            // The toy's first holder is what is copied into the features bucket.
            var set = toyVm.GetToy().GetFirstHolderOfMe();
            var copyCommand = new CopyCommand(Facade, set.Yield(), buck);
            await copyCommand.Run();

            return null;
        }
    }
}
