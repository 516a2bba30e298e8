using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Script action that builds a construction feature from CAD selections, optionally as a
    /// surface point, guide point or projected to a cloud.
    /// </summary>
    [ExposeToScripting(null, Description = "Extracts a feature from CAD.")]
    public class IN_ExtractFeatureFromCAD : IN_UserScripts.Actions.Base.ScriptingCommandWithFacade<UI.BusinessLogic.Commands.CreateConstructionFromPhysicalToyExtractCommand>
    {


        /// <summary>
        /// The details for the selection in CAD
        /// </summary>
        [Input("The details for the selection in CAD")]
        public System.Collections.Generic.List<IN_UserScripts.Data.IN_CADSelection> Selection { get; set; }

        /// <summary>
        /// The parent for this feature (null if at root)
        /// </summary>
        [Input("The parent for this feature (null if at root)")]
        public IN_UserScripts.Data.Base.IN_DataLocation Parent { get; set; }

        /// <summary>
        /// If you would like to copy the feature to another location, set this.
        /// </summary>
        [Input("If you would like to copy the feature to another location, set this.")]
        public IN_UserScripts.Data.Base.IN_DataLocation ReferenceLocation { get; set; }

        /// <summary>
        /// Is this a surface point?
        /// </summary>
        [Input("Is this a surface point?")]
        public bool IsSurfacePoint { get; set; }

        /// <summary>
        /// Is this a guide point?
        /// </summary>
        [Input("Is this a guide point?")]
        public bool IsGuidePoint { get; set; }

        /// <summary>
        /// Project new feature to a cloud?
        /// </summary>
        [Input("Project new feature to a cloud?")]
        public bool ProjectToCloud { get; set; }

        /// <summary>
        /// Use a projection plane for the new feature.
        /// </summary>
        [Input("Use a projection plane for the new feature.")]
        public bool UseProjectionPlane { get; set; }

        /// <summary>
        /// Shows a marker on the CAD model for the points.
        /// </summary>
        [Input("Shows a marker on the CAD model for the points.")]
        public bool CreateMarker { get; set; }

        /// <summary>
        /// Custom name?
        /// </summary>
        [Input("Custom name?")]
        public string Name { get; set; }

        /// <summary>
        /// Specific index?
        /// </summary>
        [Input("Specific index?")]
        public int Index { get; set; }



        /// <summary>
        /// Set this from the internal command.
        /// </summary>
        /// <param name="cmd">The internal command to get data from.</param>
        protected override void OnSetThisFromCommand(UI.BusinessLogic.Commands.CreateConstructionFromPhysicalToyExtractCommand cmd)
        {
            if (cmd == null) return;
            // A null selection list on the command leaves Selection null.
            Selection = cmd.CadSelections?.Select(s => new IN_UserScripts.Data.IN_CADSelection(s))?.ToList();
            Parent = cmd.ParentCubby?.Wrap();
            ReferenceLocation = cmd.ReferenceParentCubby?.Wrap();
            // Only CadSurfacePoints maps to true; every other extraction mode reads back as false.
            IsSurfacePoint = cmd.ExtractMode == CadExtractionMode.CadSurfacePoints;
            IsGuidePoint = cmd.IsGuidePoint;
            ProjectToCloud = cmd.ProjectToCloud;
            // The marker flag is not read from the command and always comes back false, so a round
            // trip loses it.
            CreateMarker = false;
            UseProjectionPlane = cmd.UseProjPlane;
            Index = cmd.Index;
            Name = cmd.CustomName;
        }

        /// <summary>
        /// Get a new internal command from this object.
        /// </summary>
        /// <returns>The internal command to pass along.</returns>
        protected override UI.BusinessLogic.Commands.CreateConstructionFromPhysicalToyExtractCommand OnGetCommandFromThis()
        {
            // Uses the shared current facade, not this.Facade as the other actions do.
            var facade = IN_UserScripts.Data.Base.ScriptableObject.CurrentFacade;

            // A null Selection gives a null list to the command.
            var selections = this.Selection?.Select(s => s.Convert()).ToList();

            // Any non-surface request extracts the face's feature (CadSurface), so the mode
            // survives a round trip only as CadSurfacePoints or CadSurface.
            UI.BusinessLogic.Commands.CreateConstructionFromPhysicalToyExtractCommand command =
                new UI.BusinessLogic.Commands.CreateConstructionFromPhysicalToyExtractCommand(
                    facade,
                    selections,
                    Parent?.Object.Cubby,
                    IsSurfacePoint ? CadExtractionMode.CadSurfacePoints : CadExtractionMode.CadSurface,
                    Name,
                    ReferenceLocation?.Object.Cubby,
                    this.Index,
                    this.IsGuidePoint,
                    ProjectToCloud,
                    this.CreateMarker,
                    this.UseProjectionPlane, false);
            return command;
        }
    }
}
