/*
 * Runs two text-file imports through the import dialog and checks how its length units persist.
 * The dialog service shows each dialog headlessly, records the unit it opens with, optionally
 * switches to Pick, and presses import. The test writes a one-row CSV into a temporary settings
 * folder and runs ImportFileUserAction twice. The first dialog must open with the units profile's
 * unit and the second with the unit the first import chose. The unit from the last import must be
 * readable from the settings file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using DryIoc;
using GARSALIA.Core;
using UI.BusinessLogic.Commands;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Interfaces.UI;
using UI.Navigation.ViewModels;
using UI.Settings;
using UI.Settings.Base;
using Xunit;

namespace Navigation.Tests
{
    /// <summary>The headless window, where the user notes the file units the import dialog shows, picks others if asked, and imports.</summary>
    internal class ImportingDialogService : IGarsaliaDialogService
    {
        /// <summary>
        /// Loads the view model and gives a task that completes when the view model raises
        /// CloseDialog.
        /// </summary>
        private readonly HeadlessDialogService _inner = new HeadlessDialogService();
        /// <summary>
        /// The unit each dialog showed on opening, in order.
        /// </summary>
        public readonly List<UnitOfLength.UnitType> Shown = new List<UnitOfLength.UnitType>();
        /// <summary>
        /// When set, replaces the dialog's selection before importing.
        /// </summary>
        public UnitOfLength.UnitType? Pick;

        public Task ShowDialog(IDriveDialog viewModel, IGarsaliaWindow owner = null, bool useDefaultOwner = true)
        {
            // Shown first so the view model is loaded before its units are read. The returned task
            // lets the caller's await end when the dialog asks to close.
            var closed = _inner.ShowDialog(viewModel, owner, useDefaultOwner);
            var dialog = (ImportFileViewModel)viewModel;
            // Recorded before Pick changes the selection, so this is the unit the dialog opened
            // with.
            Shown.Add(dialog.FileLengthUnits.CurrentSelection);
            if (Pick != null)
                dialog.FileLengthUnits.CurrentSelection = Pick.Value;
            dialog.OnImport.Execute(null);
            return closed;
        }

        public Task ShowDialog<TViewType>(IGarsaliaWindow owner = null, bool useDefaultOwner = true) where TViewType : class, IDriveDialog
            => throw new NotSupportedException();

        public void Show(IDriveDialog viewModel, Action onClose = null, IGarsaliaWindow owner = null, bool useDefaultOwner = true)
            => throw new NotSupportedException();

        public void Show<TViewType>(Action onClose = null, IGarsaliaWindow owner = null, bool useDefaultOwner = true) where TViewType : class, IDriveDialog
            => throw new NotSupportedException();
    }

    public class ImportDialogTests
    {
        [Fact]
        public Task TextImport_FirstUseShowsTheUnitsProfilesUnits_TheNextShowsTheChoiceTheImportSaved_UnitsAloneAreSavedForTheNextStart()
        {
            var dialogs = new ImportingDialogService();
            return OptionsDialogTests.WithDialogsAndSettingsFolder(dialogs, async (facade, folder) =>
            {
                // Replace lets every test register the real view model, whatever an earlier test
                // left registered.
                DryCannoli.DryContainer.Register<IImportFileViewModel, ImportFileViewModel>(ifAlreadyRegistered: IfAlreadyRegistered.Replace);
                var file = Path.Combine(folder, "points.csv");
                Directory.CreateDirectory(folder);
                File.WriteAllText(file, "A,1,2,3\n");
                // The unit the first dialog is expected to show.
                UnitOfLength.UnitType profileUnits = facade.Settings.UnitsProfile.LengthUnits;

                // The first import saves Meter, which the second dialog must open with. The second
                // import then saves Millimeter.
                dialogs.Pick = UnitOfLength.UnitType.Meter;
                await new ImportFileUserAction(facade, new[] { file }, facade.Building.Root.Data).ExecuteAsync(null);
                dialogs.Pick = UnitOfLength.UnitType.Millimeter;
                await new ImportFileUserAction(facade, new[] { file }, facade.Building.Root.Data).ExecuteAsync(null);

                // Only the opening units are compared, not the picked ones.
                Assert.Equal(new List<UnitOfLength.UnitType> { profileUnits, UnitOfLength.UnitType.Meter }, dialogs.Shown);
                // The next start reads the settings anew from the folder: an import that changed only the units saved them too.
                JsonSettingsManager.RetrieveSettings(out ImportSettings next);
                // Pick is now Millimeter, the last unit chosen.
                Assert.Equal(dialogs.Pick, next.FileUnits.LengthUnits);
            });
        }
    }
}
