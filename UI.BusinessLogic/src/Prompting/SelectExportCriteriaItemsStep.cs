/*
 * Prompt step that exports chosen criteria to a CSV file. Before a selection is accepted,
 * PreviewSelection asks for a target path with a save dialog and stores it. OnSelected then passes
 * the selected toys, that path and the current document's name to ExportCriteriaToCsvFileCommand.
 * Cancelling the dialog stops the selection at the preview.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection.Services.Interfaces;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;

namespace UI.BusinessLogic.Prompting
{
    public class SelectExportCriteriaItemsStep : SelectionStep
    {
        public SelectExportCriteriaItemsStep() : base(() => Strings.Select_Items_to_Export)
        {
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectExportCriteriaItemsStep();
        }

        #region Overrides of PromptStep

        public override bool AllowMultipleSelection => true;
        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions;
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            // The test is on the view model, not on its toy: only candidates whose view model
            // implements ICriteria qualify.
            return toyVmCandidate is ICriteria;
        }

        /// <summary>
        /// Set only by PreviewSelection, so it holds the path from the most recently accepted
        /// dialog.
        /// </summary>
        private string FileName { get; set; }

        protected override async Task<List<object>> PreviewSelection(List<object> candidates, SelectionSource source)
        {
            ISaveFileService saveFileService = GarsaliaLightVmBase.Injector.GetInstance<ISaveFileService>();

            saveFileService.DefaultExt = "csv";
            saveFileService.Filter = "CSV (*.csv)|*.csv";
            saveFileService.AddExtension = true;
            saveFileService.OverwritePrompt = true;
            saveFileService.PromptTitle = Strings.ExportToCsv;

            // A cancelled or closed dialog yields false or null, and both cases return null
            // instead of the candidates.
            if (!saveFileService.ShowDialog().GetValueOrDefault()) return null;

            FileName = saveFileService.FileName;

            return candidates;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            var selectedToys = selectedObjects.Select(s => ((IToyViewModel)s).GetToy()).ToList();

            var saveFolder = FileName;
            // saveFolder holds the full file path chosen in the dialog. Only the file-name part of
            // the document's display path is passed along with it.
            var cmd = new ExportCriteriaToCsvFileCommand(Facade, Path.GetFileName(Facade.FilePathForDisplay), saveFolder, selectedToys);
            await cmd.Run();

            return null;
        }

        #endregion
    }
}
