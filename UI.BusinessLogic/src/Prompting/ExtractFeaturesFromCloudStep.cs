/*
 * Lets the user pick points on a point cloud and runs a geometry extraction for the chosen mode.
 * The mode function is read each time, so the prompt text, the multiple-selection setting and the
 * extraction command all follow its current value. The step repeats after each selection.
 * _firstClick records whether the user has moved past the first click; it changes the prompt and
 * is also handed to the extraction command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;
using static UI.BusinessLogic.Commands.ExtractGeometryFromCloudCommand;

namespace UI.BusinessLogic.Prompting
{
    public class ExtractFeaturesFromCloudStep : SelectionStep
    {
        private readonly Func<ExtractionMode> _extractionModeFunc;
        /// <summary>
        /// Starts true and becomes false on the first intermediate selection that holds more than
        /// one point.
        /// </summary>
        private bool _firstClick = true;

        public ExtractFeaturesFromCloudStep( Func<ExtractionMode> extractionModeFunc )
            : base( () => GetPromptTextBasedOnExtractionMode( extractionModeFunc, true ) )
        {
            _extractionModeFunc = extractionModeFunc;
        }

        protected override IPromptStep OnMakeCopy() => new ExtractFeaturesFromCloudStep( _extractionModeFunc );

        /// <summary>
        /// Point-from-cloud extraction takes a single selection, and every other mode allows
        /// several.
        /// </summary>
        public override bool AllowMultipleSelection => _extractionModeFunc() != ExtractionMode.PointFeatureFromCloud;

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.CloudComponent;

        public override SelectionModeFeatures MouseClickSelectionFeatures
        {
            get
            {
                var selectionFeatures = base.MouseClickSelectionFeatures;
                // Both click and geometry selection are set to return individual points, which
                // OnIntermediateSelection then counts.
                selectionFeatures.CloudSelectionReturnIndividualPoints = true;
                return selectionFeatures;
            }
        }

        public override SelectionModeFeatures MouseGeomSelectionFeatures
        {
            get
            {
                var selectionFeatures = base.MouseGeomSelectionFeatures;
                selectionFeatures.CloudSelectionReturnIndividualPoints = true;
                return selectionFeatures;
            }
        }

        public override bool IsToyValidForComponentSelection( Toy toy )
        {
            if ( !base.IsToyValidForComponentSelection( toy ) ) return false;

            // Only cloud toys qualify, and only those for which CanHaveRegionalValues is false.
            return toy is CloudToy cloudToy && !cloudToy.CanHaveRegionalValues();
        }

        /// <summary>
        /// Any cloud selection is accepted here, because filtering happens per toy in
        /// IsToyValidForComponentSelection.
        /// </summary>
        protected override bool IsSelectable(CloudSelection cloudSelection) => true;

        protected override bool RepeatAfterSelection => true;

        public override void OnIntermediateSelection( List<object> selectedObjects, SelectionSource source )
        {
            // Only the first selected object is inspected. On the first click, a single selected
            // point asks the prompting manager to end the step at once and leaves _firstClick
            // true. More than one point switches to the continue-selecting prompt instead.
            var selection = (CloudSelection)selectedObjects[0];
            if ( _firstClick )
            {
                if ( selection.SelectedPoints.Count == 1 )
                {
                    Facade.PromptingManager.RequestPromptStepEnd();
                    return;
                }
                _firstClick = false;
                UpdateCursor( GetPromptTextBasedOnExtractionMode( _extractionModeFunc, false ) );
            }
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected( List<object> selectedObjects, SelectionSource selectionSource )
        {
            var selections = selectedObjects.Cast<CloudSelection>().ToList();

            // The command receives the current mode and the _firstClick flag as it stands after
            // the intermediate selections.
            var cmd = new ExtractGeometryFromCloudCommand( Facade, selections, _extractionModeFunc(), _firstClick );

            // When the projection plane selector has its next-feature-name control enabled, the
            // new feature gets the next unique name that selector generates.
            if ( Facade.ProjectionPlaneSelector.DataContext.NextFeatureNameControlIsEnabled ) cmd.CustomName = Facade.ProjectionPlaneSelector.DataContext.GetNextUniqueFeatureName();

            await cmd.Run();

            // The actual of each new GeometryConstruction is kept out of ghosting, and other
            // created cubbies are ignored.
            ToysToExcludeFromGhosting.AddRange( cmd.NewCubbiesCreated.Select( c => c.Data ).OfType<GeometryConstruction>().Select( gc => gc.GetActual() ) );
            return null;
        }

        private static string GetPromptTextBasedOnExtractionMode( Func<ExtractionMode> extractionModeFunc, bool beforeAnyClicks )
        {
            // After the first click every mode shares one prompt, while before it each listed mode
            // has its own initial prompt.
            if ( !beforeAnyClicks ) return Strings.ContinueSelectingSeedFitPointsPrompt;
            switch ( extractionModeFunc() )
            {
                case ExtractionMode.Plane: return Strings.ExtractPlaneInitialPrompt;
                case ExtractionMode.Cylinder: return Strings.ExtractCylinderInitialPrompt;
                case ExtractionMode.Sphere: return Strings.ExtractSphereInitialPrompt;
                case ExtractionMode.CircleFromCylinder: return Strings.ExtractCircleFromCylinderInitialPrompt;
                case ExtractionMode.CircleFromPlane: return Strings.ExtractCircleFromPlaneInitialPrompt;
                case ExtractionMode.CirclesFromPlane: return Strings.ExtractCirclesFromPlaneInitialPrompt;
                case ExtractionMode.RoundSlotFromPlane: return Strings.ExtractRoundSlotFromPlanePrompt;
                case ExtractionMode.SquareSlotFromPlane: return Strings.ExtractSquareSlotFromPlanePrompt;
                case ExtractionMode.PointFeatureFromCloud: return Strings.ExtractPointFromCloudPrompt;
                default: 
                    return string.Empty;
            }
        }
    }
}
