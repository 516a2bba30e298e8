/*
 * Exports the points of user-picked toys to a CSV file. The selection flow calls PreviewSelection
 * first, which shows a save dialog and stores the chosen path in FileName. OnSelected then hands
 * the selected toys and that path to ExportPointsCommand, and afterwards shows the file in
 * Explorer. FileName is the only state the two methods share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection.Services.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    /// <summary>
    /// Prompt step that exports the points of the selected toys to a CSV file.
    /// </summary>
    public class SelectExportPointsItemsStep : SelectionStep
    {
        public SelectExportPointsItemsStep() : base(() => Strings.Select_Items_to_Export)
        {
        }

        /// <summary>
        /// A copy is a fresh instance, so a path chosen by this step is not carried into the copy.
        /// </summary>
        protected override IPromptStep OnMakeCopy()
        {
            return new SelectExportPointsItemsStep();
        }

        #region Overrides of PromptStep

        public override bool AllowMultipleSelection => true;
        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions 
                                                                                     | AmbiguityResolutionBehavior.AssumePointGroup 
                                                                                     | AmbiguityResolutionBehavior.ProvideCloudBundleAndCloudToysAsOptions;
        /// <summary>
        /// Basic prompting reuses the advanced flags, so both modes offer the same construction,
        /// point-group and cloud options.
        /// </summary>
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AdvancedPromptingBehaviors;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            return (toyVmCandidate.GetToy() is IExportablePoints);
        }

        private string FileName { get; set; }

        /// <summary>
        /// Asks for the target file first; cancelling returns null and drops the selection, so
        /// FileName is set before OnSelected uses it.
        /// </summary>
        protected override async Task<List<object>> PreviewSelection(List<object> candidates, SelectionSource source)
        {
            // The service is fetched and configured on every call, so the CSV settings are applied
            // to each dialog.
            ISaveFileService saveFileService = GarsaliaLightVmBase.Injector.GetInstance<ISaveFileService>();

            saveFileService.DefaultExt = "csv";
            saveFileService.Filter = "CSV (*.csv)|*.csv";
            saveFileService.AddExtension = true;
            saveFileService.OverwritePrompt = true;
            saveFileService.PromptTitle = Strings.ExportToCsv;

            // ShowDialog returns a nullable bool, and GetValueOrDefault turns both null and false
            // into a cancel.
            if (!saveFileService.ShowDialog().GetValueOrDefault()) return null;

            FileName = saveFileService.FileName;

            return candidates;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            var selectedToys = selectedObjects.Select(s => ((IToyViewModel)s).GetToy()).ToList();

            // Despite its name, saveFolder holds the full file path from the dialog.
            var saveFolder = FileName;

            var cmd = new ExportPointsCommand(Facade, selectedToys, saveFolder);
            await cmd.Run();

            // Explorer is opened with the file selected only when the export actually wrote the
            // file.
            if (File.Exists(FileName))
            {
                // The path is quoted so that a path containing spaces reaches Explorer as one
                // argument, for example /select, "C:\My Files\pts.csv".
                Process.Start("explorer.exe", "/select, \"" + FileName + "\"");
            }
            
            return null;
        }

        #endregion
    }
}
