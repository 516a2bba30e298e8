/*
 * Lets the user pick splines of a cross-section cut in one given graphics pane and extracts a
 * feature from each, repeating after every selection. Both the selectability check and the
 * extraction use only the first selected index of a spline selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
	public class ExtractNominalFromCutSplinesStep : SelectionStep
	{
		private readonly IGraphicsPaneViewModel _graphicsPane;

		public ExtractNominalFromCutSplinesStep( IGraphicsPaneViewModel graphicsPane )
			: base( () => Strings.ExtractFeaturesFromCrossSectionCutPrompt )
		{
			_graphicsPane = graphicsPane;
		}

		protected override IPromptStep OnMakeCopy() => new ExtractNominalFromCutSplinesStep( _graphicsPane );

		public override IGraphicsPaneViewModel TargetedGraphicsPaneViewModel => _graphicsPane;

		public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.CrossSectionCutComponent;

		/// <summary>
		/// A spline qualifies when the cut toy can produce a physical toy, valid for feature
		/// extraction, from the curve at that index.
		/// </summary>
		protected override bool IsSelectable( CrossSectionCutToySplineSelection splineSelection ) => splineSelection.CutToy.GetPhysicalToyIfCurveIsValidForFeatureExtraction( (int)splineSelection.SelectedIndicies.First() ) != null;

		protected override bool RepeatAfterSelection => true; 

		protected override async Task<IEnumerable<IPromptStep>> OnSelected( List<object> selectedObjects, SelectionSource selectionSource )
		{
			foreach ( CrossSectionCutToySplineSelection splineSelection in selectedObjects )
			{
				CrossSectionCutToy cutToy = splineSelection.CutToy;
				var selectedIndex = (int)splineSelection.SelectedIndicies.First();
				var cmd = new ExtractFeatureFromCrossSectionCommand( Facade, cutToy, selectedIndex );
				await cmd.Run();
				// The command must create at least one Construction, because First throws
				// otherwise, and the first one found is taken as the new feature.
				var newFeature = (Construction)cmd.NewCubbiesCreated.Select( cub => cub.GetToy() ).First( t => t is Construction ); 
				PhysicalToy nominal = newFeature.GetNominal();
				// The new feature's nominal is kept out of ghosting.
				ToysToExcludeFromGhosting.Add( nominal );
			}
			return null;
		}
	}
}
