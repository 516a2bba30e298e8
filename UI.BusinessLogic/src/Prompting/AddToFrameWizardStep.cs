/*
 * Serves as the base for frame-wizard selection steps that each fill one input bucket of a frame
 * construction. Both constructor functions are invoked again on every use, so the step works
 * against whatever frame and bucket they return at that moment. OnBegin marks on the frame's view
 * model which bucket is being prompted for, and OnCleanup clears those marks. Between the two,
 * IsSelectable filters candidates and PreviewSelection turns CAD picks into constructions.
 * Subclasses then call AddToBucket from OnSelected to copy the choice in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
	public abstract class AddToFrameWizardStep : SelectionStep
	{
		protected readonly Func<Construction> _frameConstructionFunc;
		protected readonly Func<InputBucket> _bucket;

		protected AddToFrameWizardStep( Func<Construction> frameConstructionFunc, Func<InputBucket> bucketFunc, Func<string> promptText )
			: base( promptText )
		{
			_frameConstructionFunc = frameConstructionFunc;
			_bucket = bucketFunc;
		}

		protected override async Task OnBegin()
		{
			await base.OnBegin();
			var construction = _frameConstructionFunc();
			// With no frame construction there is no view model to flag, so only the base setup
			// runs.
			if ( construction == null ) return;
			var viewModel = (FrameConstructionViewModel)Facade.WaitForToyToBeWrapped( construction );
			var bucket = _bucket();
			// The origin bucket drives the tertiary flag, and a bucket that matches none of the
			// three leaves all flags false.
			viewModel.InPrimaryPrompt = viewModel.PrimaryBucket == bucket;
			viewModel.InSecondaryPrompt = viewModel.SecondaryBucket == bucket;
			viewModel.InTertiaryPrompt = viewModel.OriginBucket == bucket;
			viewModel.ProcessorRefresh();
		}

		protected override void OnCleanup()
		{
			base.OnCleanup();
			// All three prompt flags are cleared whichever bucket was active, and then the view
			// model is refreshed.
			var viewModel = _frameConstructionFunc().GetViewModel<FrameConstructionViewModel>();
			if ( viewModel == null ) return;
			viewModel.InPrimaryPrompt = false;
			viewModel.InSecondaryPrompt = false;
			viewModel.InTertiaryPrompt = false;
			viewModel.ProcessorRefresh();
		}

		public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object | SelectionManager.SelectionModes.CADComponent;

		public override SelectionModeFeatures MouseOverSelectionFeatures
		{
			get
			{
				var selectionFeatures = base.MouseOverSelectionFeatures;
				selectionFeatures.GeomExtract = true;
				selectionFeatures.GeomExtractSlotSearch = true;
				return selectionFeatures;
			}
		}

		public override SelectionModeFeatures MouseClickSelectionFeatures
		{
			get
			{
				var selectionFeatures = base.MouseClickSelectionFeatures;
				selectionFeatures.GeomExtract = true;
				selectionFeatures.GeomExtractSlotSearch = true;
				return selectionFeatures;
			}
		}

		protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions;

		protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionAndOutputsAsOptions;

		public override bool IsSelectable( IToyViewModel candidate )
		{
			return IsSelectable( candidate.GetToy() );
		}

		protected override bool IsSelectable( CadComponentSelection cadSelection )
		{
			// Only the extracted selection geometry is used here: a temporary physical toy is
			// built from it and goes through the same toy-level checks as object picks.
			var structure = cadSelection.ComponentInfo.SubEntity.Entity.ExtractResults?.SelectionGeometry;
			if ( structure == null ) return false; // Since we're going to create something from the geometry, the actual structure should not be null
			PhysicalToy candidateToy = MetrologyBuilding.MakePhysicalToyFromGeometryBase( structure );
			return IsSelectable( candidateToy );
		}

		protected virtual bool IsSelectable( Toy candidateToy )
		{
			// A candidate is rejected if it or its counterpart is already in this step's bucket,
			// if it is the frame itself, or if GetMyIComputable reports the frame for it.
			if ( AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets( _bucket().Yield(), candidateToy ) ) return false;
			if ( candidateToy == _frameConstructionFunc() ) return false;
			if ( candidateToy.GetMyIComputable( false, true ) == _frameConstructionFunc() ) return false;
			return true;
		}

		protected override async Task<List<object>> PreviewSelection( List<object> candidates, SelectionSource selectionSource )
		{
			// View models pass through unchanged, each CAD component pick is replaced by a view
			// model of a construction created from it, and any other candidate is dropped.
			var transformed = new List<object>();

			foreach ( object candidate in candidates )
			{
				IToyViewModel candidateToyVM = candidate as IToyViewModel;
				if ( candidateToyVM != null )
				{
					transformed.Add( candidateToyVM );
					continue;
				}

				ICadComponentSelection cadComponentSelection = candidate as ICadComponentSelection;
				if ( cadComponentSelection == null ) continue;

				var toUse = SelectedType.Feature;

				// In advanced prompting the user chooses among placeholder toys named Feature,
				// Nominal and Actual, while basic prompting uses the feature itself.
				if ( CurrentSettings == AmbiguityResolutionBehavior.ProvideConstructionAndOutputsAsOptions )
				{
					var featureVM = new Toy { Name = Strings.Feature };
					var nominalVM = new Toy { Name = Strings.Nominal };
					var actualVM = new Toy { Name = Strings.Actual };
					var wrappedFeature = ToyViewModelFactory.CreateNewToyVm( featureVM, Facade );
					var proxyNom = ToyViewModelFactory.CreateNewToyVm( nominalVM, Facade );
					var proxyAct = ToyViewModelFactory.CreateNewToyVm( actualVM, Facade );

					var userSelection = await AmbiguityResolver.Solve( new List<IToyViewModel> { wrappedFeature, proxyNom, proxyAct } );
					// Cancelling the choice abandons the whole preview, including candidates that
					// were already transformed.
					if ( userSelection == null ) return null;

					if ( userSelection == proxyNom ) toUse = SelectedType.Nominal;
					else if ( userSelection == proxyAct ) toUse = SelectedType.Actual;
				}

				// The construction is created under the building root whichever output was chosen.
				// Its nominal and actual are wrapped as well, so the switch below can return any
				// of the three.
				var cmd = new CreateConstructionFromPhysicalToyExtractCommand( Facade, cadComponentSelection.YieldList(), Facade.Building.Root, default( CadExtractionMode ), null, null, -1, false, false, false, true, false );
				await cmd.Run();
				Construction newConstruction = (Construction)cmd.FirstNewCubbyCreated.Data;
				var feature = Facade.WaitForToyToBeWrapped( newConstruction );
				var nominal = Facade.WaitForToyToBeWrapped( newConstruction.GetNominal() );
				var actual = Facade.WaitForToyToBeWrapped( newConstruction.GetActual() );

				switch ( toUse )
				{
					case SelectedType.Feature: transformed.Add( feature ); break;
					case SelectedType.Nominal: transformed.Add( nominal ); break;
					case SelectedType.Actual: transformed.Add( actual ); break;
				}
			}

			// An empty result comes back as null, so a list holding only unsupported candidates
			// yields null rather than an empty list.
			return transformed.Any() ? transformed : null;
		}

		protected async Task AddToBucket( SelectionSource a, InputBucket bucket, object selection )
		{
			// The selection must be an IToyViewModel. What gets copied into the bucket is the
			// first holder cubby of its toy, not the toy itself.
			var cmd = new CopyCommand( Facade, new List<Cubby> { ( (IToyViewModel)selection ).GetToy().GetFirstHolderOfMe() }, bucket );
			await cmd.Run();
		}

		private enum SelectedType { Feature, Nominal, Actual }
	}
}
