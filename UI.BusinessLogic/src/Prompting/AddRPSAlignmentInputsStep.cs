/*
 * Lets the user add features to an RPS alignment's input bucket, either as existing constructions
 * or as CAD picks. Existing constructions are copied into the bucket. CAD picks become new
 * constructions through extraction. Candidates are limited to point-reducible or plane geometry
 * that is not already in the bucket. The input-bucket delegate is called anew at each use, and the
 * step re-prompts after every selection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Interfaces.Graphics;
using UI.Localization;
using GARSALIA.Graphics;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class AddRPSAlignmentInputsStep : SelectionStep
    {
        private readonly Func<Toy> _bucket;

        public AddRPSAlignmentInputsStep(Func<Toy> inputBucket) : base(() => Strings.Select_features_for_RPS_alignment_)
        {
            _bucket = inputBucket;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddRPSAlignmentInputsStep(_bucket);
        }

        /// <summary>
        /// Both scene objects and CAD components can be picked.
        /// </summary>
        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object | SelectionManager.SelectionModes.CADComponent;
        public override SelectionModeFeatures MouseOverSelectionFeatures
        {
            get
            {
                var features = base.MouseOverSelectionFeatures;
                features.GeomExtract = true;
                features.GeomExtractSlotSearch = true;
                return features;
            }
        }
        public override SelectionModeFeatures MouseClickSelectionFeatures
        {
            get
            {
                var features = base.MouseClickSelectionFeatures;
                features.GeomExtract = true;
                features.GeomExtractSlotSearch = true;
                return features;
            }
        }
        /// <summary>
        /// Whether in basic or advanced prompting, ambiguous picks are assumed to mean
        /// constructions.
        /// </summary>
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions;

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions;
        /// <summary>
        /// The step prompts again after each selection, so several features can be added in one
        /// pass.
        /// </summary>
        protected override bool RepeatAfterSelection => true;

        public override bool IsSelectable(IToyViewModel candidate)
        {
            Toy toy = candidate.GetToy();
            var cubbyToyAssociation = toy as PhysicalToy;
            // A PhysicalToy is mapped to the construction that it is the nominal or actual of. Any
            // other toy must itself be a Construction.
            var construction = cubbyToyAssociation != null
                ? cubbyToyAssociation.GetConstructionForWhichIAmTheNominalOrActual()
                : toy as Construction;

            if (construction == null)
                return false;

            // Constructions whose counterpart or candidate is already in the bucket are refused.
            // The cast throws if the delegate does not return an InputBucket.
            if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(((InputBucket)_bucket()).YieldList(), construction))
                return false;

            var behaviorToy = construction.Behavior.MakeToy();
            // A toy is built from the construction's behavior only to test its kind.
            // Point-reducible shapes and planes are accepted.
            return behaviorToy is IPointReducible || behaviorToy is PlaneToy;
        }

        protected override bool IsSelectable(CadComponentSelection cadSelection)
        {
            switch (cadSelection.ComponentInfo.SubEntity.Entity.TypeOfEntity)
            {
                // Faces and polygonal bodies are always accepted, because they can supply surface
                // points.
                case CADModelEntity.EntityType.Face:
                    case CADModelEntity.EntityType.PolyBrep:
                        return true;
            }

            var finalResult = cadSelection.ComponentInfo.SubEntity.Entity.ExtractResults?.SelectionGeometry;
            // Any other entity qualifies only if its extracted geometry is point-reducible. When
            // ExtractResults is null, this yields false.
            return finalResult is IPointReducible;
        }

        protected override object OnMouseEnter(CadComponentSelection candidate)
        {
            return GenerateCadMarkerIfNotPointReducible(Facade, candidate);
        }

        protected override object OnMouseLoiter(CadComponentSelection candidate)
        {
            return GenerateCadMarkerIfNotPointReducible(Facade, candidate);
        }

        /// <summary>
        /// Shared with the relationship step's hover logic is not shown, so only this behavior
        /// applies: point-reducible geometry returns the candidate itself for highlighting, and
        /// anything else gets a generated surface-points marker.
        /// </summary>
        public static object GenerateCadMarkerIfNotPointReducible(IFacade facade, CadComponentSelection candidate)
        {
            var finalResult = candidate.ComponentInfo.SubEntity.Entity.ExtractResults?.SelectionGeometry;
            return finalResult is IPointReducible ? candidate : facade.CadHelper.GenerateCadMarker(candidate, CadExtractionMode.CadSurfacePoints);
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            foreach (var item in selectedObjects)
            {
                ICommandBase commandBase = null;

                // Toys are copied by their first holder into the bucket. Other items that are not
                // CAD selections get no command and are skipped.
                if (item is IToyViewModel toy)
                    commandBase = new CopyCommand(Facade, new List<Cubby> { toy.GetToy().GetFirstHolderOfMe() }, _bucket());
                else if (item is CadComponentSelection selection)
                    commandBase = GetCommandForSelectedCAD(selection);

                // Commands run one at a time, each awaited before the next item.
                if (commandBase != null)
                    await commandBase.Run().ConfigureAwait(false);
            }

            // A null result adds no follow-up step, and RepeatAfterSelection keeps the prompt
            // going.
            return null;
        }

        private ICommandBase GetCommandForSelectedCAD(ICadComponentSelection selection)
        {
            // CAD that CadHelper reports as already containing a target yields no command.
            if (CadHelper.ContainsTarget(selection.ComponentInfo))
                return null;

            var finalResult = selection.ComponentInfo.SubEntity.Entity.ExtractResults?.SelectionGeometry;
            // Point-reducible extracts use CadSurface mode, while other surfaces use
            // CadSurfacePoints. Either way the construction is placed under the bucket's holder.
            return finalResult is IPointReducible ? 
                new CreateConstructionFromPhysicalToyExtractCommand(Facade, selection.YieldList(), Facade.Building.Root, CadExtractionMode.CadSurface, null, _bucket().GetFirstHolderOfMe(), -1, false, false, false, true) :
                new CreateConstructionFromPhysicalToyExtractCommand(Facade, selection.YieldList(), Facade.Building.Root, CadExtractionMode.CadSurfacePoints, null, _bucket().GetFirstHolderOfMe(), -1, false, false, true, false, true);
        }
    }
}
