/*
 * Undoable command that builds a new CAD model from the selected faces, adds it under the building
 * root and makes the source CAD models visible. An empty face list sets LastResult to false and
 * returns without throwing. A failed model build throws CommandFailureException with a message
 * chosen from the error code. The new cubby is registered for undo before the nested visibility
 * command runs, and a dirt sweep is requested last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.GraphicsPanes;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.CAD;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class CreateCadToyFromFacesCommand : CommandWithCubbyResultsBase
    {
        public CreateCadToyFromFacesCommand(IFacade facade, IEnumerable<SelectedObCADModelInfo> faces) : base(facade)
        {
            this.FacesToCopy = faces.ToList();
        }

        public List<SelectedObCADModelInfo> FacesToCopy { get; set; }

        public override string Description { get; set; } = Strings.Create_CAD_from_Faces;


        public override async Task Do()
        {
            if (!FacesToCopy.HasElements())
            {
                LastResult = false;
                return;
            }

            // generate the CadModel
            var cadErr = CADAnalysisErrorCode.None;
            var model = ProviderStubHub.CADAnalysis.CreateCADModelFromFaces(FacesToCopy.Select(ftc => ftc.SubEntity.Entity), out cadErr);
            if (model == null)
            {
                var emsg = Strings.Failed_to_create_CAD_model_from_faces;
                // Error codes other than MixedUnits and FailedToLoadNewCADModel keep the generic
                // failure message.
                switch (cadErr)
                {
                    case CADAnalysisErrorCode.MixedUnits:
                        emsg = Strings.Selected_faces_belong_to_models_having_different_units;
                        break;
                    case CADAnalysisErrorCode.FailedToLoadNewCADModel:
                        emsg = Strings.Failed_to_load_newly_created_CAD_model_from_faces;
                        break;
                }
                throw new CommandFailureException(emsg);
            }

            var cubbyName = Strings.CadFromFacesText;

            // Names of the source CAD models, with nulls removed and duplicates collapsed. Faces
            // whose object does not expose a CADToy contribute nothing.
            var parentNames =
                FacesToCopy.Select(f => (f.Ob as IExposeToy)?.GetToy() as CADToy)?.Select(cadt => cadt?.Name)
                    ?.Where(s => s != null)?.Distinct()?.ToList();

            // Only a single distinct source puts its name in the title. Faces all from a model
            // named "Bracket" give "Bracket" followed by FromFacesText, while faces from two
            // models keep CadFromFacesText.
            if (parentNames.HasElements() && parentNames.Count == 1)
            {
                cubbyName = $"{parentNames[0]} {Strings.FromFacesText}";
            }

            var cadToy = new CADToy(model);
            var newCubby = Building.AddCADModel(Building.Root, cubbyName, cadToy);

            AddToUndo(newCubby);

            // Distinct collapses repeated source models, so each model is handed to the visibility
            // command once.
            var setVisCmd = new SetVisibilityCommand(Facade, FacesToCopy.Select(f => (f.Ob as IExposeToy)?.GetToy() as CADToy).Distinct(), VisibilityState.Visible);
            await DoNestedCommand(setVisCmd);

            RequestDirtSweep();
        }
    }
}
