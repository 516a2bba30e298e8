/*
 * Lets the user choose features or comparisons for a relationship alignment and adds them to its
 * input bucket. Existing toys that carry residuals are copied in. A lone CAD pick is first turned
 * into a construction during intermediate selection, and the selection is swapped to it. Any CAD
 * pieces remaining at confirmation are extracted into the bucket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.CAD;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Interfaces.Graphics;
using UI.Localization;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using GARSALIA.Fitting;
using GARSALIA.Graphics;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class AddRelationshipAlignmentInputStep : SelectionStep
    {
        private readonly Func<InputBucket> _inputBucketFunc;

        public AddRelationshipAlignmentInputStep(Func<InputBucket> inputBucketFunc) : base(() => Strings.Select_Features_Comparisons_for_Alignment_)
        {
            _inputBucketFunc = inputBucketFunc;
        }

        /// <summary>
        /// Multiple selection is allowed, so one confirmation can add several inputs.
        /// </summary>
        public override bool AllowMultipleSelection => true;

        /// <summary>
        /// Both prompting levels assume constructions when a pick is ambiguous.
        /// </summary>
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions;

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

        protected override IPromptStep OnMakeCopy()
        {
            return new AddRelationshipAlignmentInputStep(_inputBucketFunc);
        }

        /// <summary>
        /// Any CAD component is accepted here. Filtering happens later, through extraction.
        /// </summary>
        protected override bool IsSelectable(CadComponentSelection cadSelection)
        {
            return true;
        }

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            Toy toy = toyVmCandidate.GetToy();
            // Only toys implementing IResiduals qualify, and those already represented in the
            // bucket are excluded.
            if (!(toy is IResiduals))
                return false;

            return !AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(_inputBucketFunc().YieldList(), toy);
        }

        public override async void OnIntermediateSelection(List<object> selectedObjects, SelectionSource source)
        {
            // This runs only when exactly one item is pending and that item is a CAD selection.
            // Larger selections are left for OnSelected.
            if (selectedObjects.Count == 1)
            {
                object firstItem = selectedObjects[0];
                if (firstItem is ICadComponentSelection cadComponentSelection)
                {
                    // The extraction passes no bucket holder and blocks sweeps, so the new
                    // construction is not placed in the input bucket at this point.
                    var extract = new CreateConstructionFromPhysicalToyExtractCommand(Facade, cadComponentSelection.YieldList(), Facade.Building.Root, CadExtractionMode.CadSurface, null, null, -1, false, false, false, true) {BlockSweeps = true};
                    await extract.Run();
                    // The raw CAD selection is removed so that it is not also extracted in
                    // OnSelected.
                    Facade.SelectionManager.RemoveFromComponentSelection(((IComponentSelection)cadComponentSelection).YieldList());

                    // Waits for the new construction's holder to get a view model before selecting
                    // it in place of the CAD pick.
                    var cubbyViewModel = Facade.WaitForCubbyToBeWrapped(extract.NewConstruction.GetFirstHolderOfMe());
                    await Facade.SelectionManager.AddToSelection(cubbyViewModel, SelectionSource.Cad3D);
                }
            }
        }

        /// <summary>
        /// Undo steps back one command at a time rather than undoing the whole step at once.
        /// </summary>
        public override bool UndoOneCommandAtATime => true;

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            InputBucket bucket = _inputBucketFunc();
            var pieces = new List<Toy>();
            var cadPieces = new List<ICadComponentSelection>();
            foreach (var obj in selectedObjects)
            {
                if (obj is IToyViewModel toyVm)
                    pieces.Add(toyVm.GetToy());
                else
                    cadPieces.Add((CadComponentSelection)obj);
            }

            if (pieces.Any())
            {
                var cubbiesToCopy = pieces.Select(t => t.GetFirstHolderOfMe()).ToList();
                // Toys are copied by their first holders into the bucket before the CAD extraction
                // runs.
                await new CopyCommand(Facade, cubbiesToCopy, bucket) { BlockSweeps = true }.Run().ConfigureAwait(true);
            }

            // CAD pieces are extracted in CadSurface mode under the bucket's holder. Sweeps are
            // blocked, as in the copy.
            await new CreateConstructionFromPhysicalToyExtractCommand(Facade, cadPieces, Facade.Building.Root, CadExtractionMode.CadSurface, null, bucket.GetFirstHolderOfMe()) { BlockSweeps = true }.Run().ConfigureAwait(true);

            return null;
        }
    }
}
