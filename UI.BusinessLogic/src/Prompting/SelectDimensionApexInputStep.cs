using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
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
    /// <summary>
    /// Optional prompt for a dimension apex; Enter with no pick leaves the inputs unchanged.
    /// </summary>
    public class SelectDimensionApexInputStep : SelectionStep
    {
        private readonly Func<IEnumerable<Construction>> _dimensionHolder;
        public SelectDimensionApexInputStep(Func<IEnumerable<Construction>> dimensionHolder) : base(() => Strings.Pick_the_apex__Enter_if_none__)
        {
            _dimensionHolder = dimensionHolder;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectDimensionApexInputStep(_dimensionHolder);
        }

        #region Overrides of PromptStep

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionAndOutputsAsOptions;
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();

            var dimensions = _dimensionHolder();
            // A toy already used as an input of any of these dimensions cannot also be the apex.
            if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(dimensions.Select(d => d.GetInputBucket()), toy)) return false;

            //this is also important because the output bucket will reference this dimension an its constructions
            //which means that when this dimension gets replaced-in-place, it will be removed, leaving the outputs orphaned
            var construction = toy as Construction;
            if (construction != null) toy = construction.Behavior.MakeToy();
            if (toy is AngularDimensionToy) return false;

            // Constructions are judged by the toy their behavior makes, so they pass only if that
            // result is a single point.
            return toy is IPointReducible; //everything the user truly could select as an apex must also be IPointReducible(everything identifiable as having a single point) 
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            var buckets = _dimensionHolder().Select(d => d.GetInputBucket()).Where(i => i != null).ToList();
            // Dimensions without an input bucket are skipped; if none remain the selection is
            // ignored.
            if (!buckets.Any()) return null;
            var selectedToy = ((IToyViewModel)selectedObjects[0]).GetToy();

            // The same apex is copied into every dimension's input bucket.
            foreach (var b in buckets)
            {
                var copy = new CopyCommand(Facade, selectedToy.GetFirstHolderOfMe().Yield(), b);//clear inputs with this grr
                await copy.Run();
            }
            return null;
        }

        #endregion
    }
}
