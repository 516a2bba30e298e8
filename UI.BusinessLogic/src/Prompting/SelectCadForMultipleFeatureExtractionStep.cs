/*
 * Collects CAD models into a list supplied by the caller and can then open the dialog for
 * extracting many geometries from them. When the root holds exactly one CAD model, it is added
 * automatically and the step finishes without input. Otherwise each selection appends the chosen
 * models and, if requested, shows the dialog with the accumulated list.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class SelectCadForMultipleFeatureExtractionStep : SelectionStep
    {
        /// <summary>
        /// Shared with the caller and appended to, never cleared, so repeated selections
        /// accumulate.
        /// </summary>
        private readonly List<CADToy> _cadToys;
        private readonly bool _showDialogWhenEnded;

        public SelectCadForMultipleFeatureExtractionStep(List<CADToy> cadToys, bool showDialogWhenEnded) : base(() => Strings.Select_CAD_to_extract_from_)
        {
            _cadToys = cadToys;
            _showDialogWhenEnded = showDialogWhenEnded;
        }

        protected override IPromptStep OnMakeCopy() => new SelectCadForMultipleFeatureExtractionStep(_cadToys, _showDialogWhenEnded);

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        public override bool AllowMultipleSelection => true;

        protected override async Task OnBegin()
        {
            // Only the root's direct CAD children are counted. With zero or several, the step
            // waits for the user.
            var allCadToys = Facade.Building.Root.GetSpecificChildToysAndDrillContainers<CADToy>();
            if (allCadToys.Count == 1)
            {
                _cadToys.Add(allCadToys[0]);
                // Cleared before completing, so the prompt does not wait for a selection that has
                // already been made.
                RequiresInput = false;
                UpdateToysAndShowDialog();
                await StepComplete(null);
            }
        }

        public override bool IsSelectable(IToyViewModel candidate)
        {
            return candidate.GetToy() is CADToy;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects,
            SelectionSource selectionSource)
        {
            var input = selectedObjects.Cast<IToyViewModel>();
            // The direct cast relies on IsSelectable admitting only CADToy.
            _cadToys.AddRange(input.Select(toyVm => (CADToy) toyVm.GetToy()));
            UpdateToysAndShowDialog();

            return null;
        }

        private void UpdateToysAndShowDialog()
        {
            if (_showDialogWhenEnded)
            {
                // The dialog is resolved from the shared injector and handed the whole list,
                // including models added earlier.
                var dialogAddr = GarsaliaLightVmBase.Injector.GetInstance<IExtractManyGeometriesFromCAD>();
                dialogAddr.SetCadToys(_cadToys);
                dialogAddr.Show();
            }
        }
    }
}
