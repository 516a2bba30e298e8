/*
 * Prompt step that picks CAD geometry and makes it the nominal of a fixed set of constructions
 * through SetNominalCommand. In points mode each pick adds a point to the shared points model and
 * the step repeats. Confirming with no selection then takes the model's proxy toy, cleans the
 * model up and sets that toy as the nominal. In other modes exactly one CAD component is extracted
 * into a physical toy and applied at once. The mode is read from the delegate on each use, so it
 * follows whatever the caller currently reports.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Models;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;
using UI.Injection.Services.Interfaces;

namespace UI.BusinessLogic.Prompting
{
    /// <summary>
    /// Extracts CAD into toys per <see cref="CadExtractionMode"/> that are used to create the nominal of a set of <see cref="Construction"/>.
    /// </summary>
    public class CreateNominalFromCadStep
        : ExtractFeaturesFromCadStep
    {
        private readonly System.Collections.Generic.IEnumerable<Construction> _constructions;
        public CreateNominalFromCadStep(System.Collections.Generic.IEnumerable<Construction> parents, Func<CadExtractionMode> extractionMode, ExtractFeaturesUsingPointsModel ptsVm = null)
            : base(extractionMode, ptsVm)
        {
            _constructions = parents;
        }

        /// <summary>
        /// A null mode delegate compares as null here, so the step does not repeat.
        /// </summary>
        protected override bool RepeatAfterSelection => _extractMode?.Invoke() == CadExtractionMode.NominalGeometryFromPoints;

        protected override IPromptStep OnMakeCopy()
        {
            return new CreateNominalFromCadStep(_constructions, _extractMode, _extractFeaturesUsingPointsModel);
        }

        protected override async Task<System.Collections.Generic.IEnumerable<IPromptStep>> OnSelected(System.Collections.Generic.List<object> selectedObjects, SelectionSource selectionSource)
        {
            // With no mode delegate nothing is extracted or applied, and no follow-up steps are
            // returned.
            if (_extractMode == null)
                return null;

            // Cast throws if any selected object is not a CadComponentSelection.
            var selectedCadEntities = selectedObjects.Cast<CadComponentSelection>().ToList();
            if (_extractMode() == CadExtractionMode.NominalGeometryFromPoints)
            {

                if (_extractFeaturesUsingPointsModel == null)
                {
                    _extractFeaturesUsingPointsModel = new ExtractFeaturesUsingPointsModel();
                }

                // Only the first selected component becomes a point; the nominal is set later, on
                // confirmation with no selection.
                _extractFeaturesUsingPointsModel.AddPoint(selectedCadEntities.First(), Facade, this);
            }
            else
            {
                // Non-point modes take a single component, and two or more throw before anything
                // is extracted.
                if(selectedCadEntities.Count > 1)
                    throw new InvalidOperationException("Should not be multi selecting for nominal creation through CAD extraction!");


                var cadComponentSelection = selectedCadEntities.FirstOrDefault();
                var toy = Facade.CadHelper.CreatePhysicalToyFromCadExtraction(cadComponentSelection, _extractMode());
                // The same extracted toy is applied as nominal to every construction in the set by
                // one command.
                var nomCmd = new SetNominalCommand(Facade, _constructions, toy);
                await nomCmd.Run();
            }

            return null;
        }

        public override async Task<System.Collections.Generic.IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection()
        {
            // The proxy toy is read before CleanUp and kept locally for the command below; with no
            // model both calls are skipped and toy is null.
            var toy = _extractFeaturesUsingPointsModel?.ProxyPhysicalToy;
            _extractFeaturesUsingPointsModel?.CleanUp(Facade);

            if (_extractMode() == CadExtractionMode.NominalGeometryFromPoints && toy != null)
            {
                var nomCmd = new SetNominalCommand(Facade, _constructions, toy);
                await nomCmd.Run();
            }

            return null;
        }
    }
}
