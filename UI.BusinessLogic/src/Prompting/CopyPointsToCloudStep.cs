/*
 * Prompt step that lets the user pick individual points, possibly several at once, from simple
 * point clouds and turns the picks into a new cloud toy. Click and geometry selection are both set
 * to return single points rather than whole clouds. Any CloudSelection from an eligible cloud is
 * accepted, and OnSelected hands all of them to CreateCloudToyFromPointsCommand together with
 * ParentCubbies.
 */
using GARSALIA.Core;
using GARSALIA.Data;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using GARSALIA.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Prompting
{
    public class CopyPointsToCloudStep : SelectionStep
    {
        /// <summary>
        /// Passed straight to the create command; set by the caller, and not carried over by
        /// OnMakeCopy, which rebuilds the step from its prompt text alone.
        /// </summary>
        public List<Cubby> ParentCubbies { get; set; }

        public CopyPointsToCloudStep(string promptText) : base(() => promptText)
        {

        }

        protected override IPromptStep OnMakeCopy()
        {
            return new CopyPointsToCloudStep(PromptText);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.CloudComponent;

        public override bool AllowMultipleSelection => true;

        public override SelectionModeFeatures MouseClickSelectionFeatures
        {
            get
            {
                // Starts from the base features and changes only the flag that returns individual
                // points.
                var rtrn = base.MouseClickSelectionFeatures;
                rtrn.CloudSelectionReturnIndividualPoints = true;
                return rtrn;
            }
        }

        public override SelectionModeFeatures MouseGeomSelectionFeatures
        {
            get
            {
                var rtrn = base.MouseGeomSelectionFeatures;
                rtrn.CloudSelectionReturnIndividualPoints = true;
                return rtrn;
            }
        }

        public override bool IsToyValidForComponentSelection(Toy toy)
        {
            // Only a CloudToy qualifies, and only one that cannot have regional values.
            if (!(toy is CloudToy cloudToy))
                return false;

            //Only simple point clouds allowed for now
            return !cloudToy.CanHaveRegionalValues();
        }

        /// <summary>
        /// Every cloud selection is accepted; filtering happens per toy in
        /// IsToyValidForComponentSelection.
        /// </summary>
        protected override bool IsSelectable(CloudSelection cloudSelection)
        {
            return true;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(
            List<object> selectedObjects,
            SelectionSource selectionSource)
        {
            // Non-cloud objects in the selection are ignored; if none remain, no command runs.
            var cloudSelections = selectedObjects.OfType<CloudSelection>().ToList();

            if (cloudSelections.Any())
            {
                var pointCopyCommand = new CreateCloudToyFromPointsCommand(Facade, cloudSelections, ParentCubbies);
                await pointCopyCommand.Run();
            }

            return null;
        }
    }
}
