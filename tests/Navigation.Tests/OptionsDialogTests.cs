using System;
using System.IO;
using System.Threading.Tasks;
using DryIoc;
using GARSALIA.Core;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces.Dialogs;
using UI.Interfaces.Settings;
using UI.Interfaces.UI;
using UI.Navigation.ViewModels;
using UI.Settings;
using UI.Settings.Base;
using UI.WpfCore.Services;
using UI.WpfCore.ViewModels;
using Xunit;

namespace Navigation.Tests
{
    /// <summary>The headless window, which also asks the view-model's Closing() when it closes, as GarsaliaWindow.OnClosing does.</summary>
    internal class ClosingDialogService : IGarsaliaDialogService
    {
        private readonly HeadlessDialogService _inner = new HeadlessDialogService();
        public ViewBoss Shown;

        public Task ShowDialog(IDriveDialog viewModel, IGarsaliaWindow owner = null, bool useDefaultOwner = true)
        {
            Shown = (ViewBoss)viewModel;
            Shown.CloseDialog += (s, e) => viewModel.Closing();
            return _inner.ShowDialog(viewModel, owner, useDefaultOwner);
        }

        public Task ShowDialog<TViewType>(IGarsaliaWindow owner = null, bool useDefaultOwner = true) where TViewType : class, IDriveDialog
            => throw new NotSupportedException();

        public void Show(IDriveDialog viewModel, Action onClose = null, IGarsaliaWindow owner = null, bool useDefaultOwner = true)
            => throw new NotSupportedException();

        public void Show<TViewType>(Action onClose = null, IGarsaliaWindow owner = null, bool useDefaultOwner = true) where TViewType : class, IDriveDialog
            => throw new NotSupportedException();
    }

    public class OptionsDialogTests
    {
        [Fact]
        public async Task OptionsDialog_FromTheTitleBar_OkSavesTheChangedSettingToItsFile_CancelWritesNothing()
        {
            // The container, services and active facade exactly as the other navigation tests set them up.
            var facade = await NavigationJobsTests.NewActiveFacade();
            var c = DryCannoli.DryContainer;
            var dialogs = new ClosingDialogService();
            c.RegisterInstance<IGarsaliaDialogService>(dialogs, IfAlreadyRegistered.Replace);
            // As the start registers a non-shared [Export]: a new dialog each time.
            c.Register<IApplicationOptionsViewModel, ApplicationOptionsViewModel>(ifAlreadyRegistered: IfAlreadyRegistered.Replace);

            var folder = Path.Combine(Path.GetTempPath(), "Navigation.Tests", Guid.NewGuid().ToString("N"));
            var oldFolder = Globals.SettingsFilePath;
            Globals.SettingsFilePath = folder;
            // The settings managers read and write nothing while a test framework is loaded.
            Globals.InUnitTest = false;
            var settings = OverwriteSettingsProfile<ApplicationSettings>.Instance;
            var old = settings.VoxelizeNewClouds;
            try
            {
                var titleBar = new TitleBarViewModel();

                var shown = titleBar.OnAppConfig.ExecuteAsync(null);
                var dialog = (ApplicationOptionsViewModel)dialogs.Shown;
                dialog.VoxelizeNewClouds = !old;
                dialog.OnCancel.Execute(null);
                await shown;
                Assert.Equal(old, settings.VoxelizeNewClouds);
                Assert.False(File.Exists(JsonSettingsManager.BuildFileName<ApplicationSettings>()));

                shown = titleBar.OnAppConfig.ExecuteAsync(null);
                dialog = (ApplicationOptionsViewModel)dialogs.Shown;
                dialog.VoxelizeNewClouds = !old;
                dialog.OnOk.Execute(null);
                await shown;
                Assert.True(JsonSettingsManager.RetrieveSettings(out ApplicationSettings onDisk));
                Assert.Equal(!old, onDisk.VoxelizeNewClouds);
            }
            finally
            {
                settings.VoxelizeNewClouds = old;
                Globals.InUnitTest = true;
                Globals.SettingsFilePath = oldFolder;
                c.RegisterInstance<IGarsaliaDialogService>(new HeadlessDialogService(), IfAlreadyRegistered.Replace);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
                facade.Dispose();
            }
        }

        [Fact]
        public async Task OptionsDialog_RestoreDefaults_SavesTheDefaultsAtOnce_TheyStayOnDiskAfterCancel()
        {
            var facade = await NavigationJobsTests.NewActiveFacade();
            var c = DryCannoli.DryContainer;
            var dialogs = new ClosingDialogService();
            c.RegisterInstance<IGarsaliaDialogService>(dialogs, IfAlreadyRegistered.Replace);
            c.Register<IApplicationOptionsViewModel, ApplicationOptionsViewModel>(ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            // The colour rows refresh through the program's colour service, as the start registers it.
            c.RegisterInstance<IColorService>(new ColorService(), IfAlreadyRegistered.Replace);

            var folder = Path.Combine(Path.GetTempPath(), "Navigation.Tests", Guid.NewGuid().ToString("N"));
            var oldFolder = Globals.SettingsFilePath;
            Globals.SettingsFilePath = folder;
            Globals.InUnitTest = false;
            var settings = OverwriteSettingsProfile<ApplicationSettings>.Instance;
            var oldPlane = settings.PlaneDisplaySize;
            var oldVoxelize = settings.VoxelizeNewClouds;
            settings.PlaneDisplaySize = 7;
            settings.VoxelizeNewClouds = false;
            try
            {
                var shown = new TitleBarViewModel().OnAppConfig.ExecuteAsync(null);
                var dialog = (ApplicationOptionsViewModel)dialogs.Shown;
                dialog.OnRestoreDefaults.Execute(null);

                Assert.True(JsonSettingsManager.RetrieveSettings(out ApplicationSettings onDisk));
                Assert.Equal(1, onDisk.PlaneDisplaySize);
                Assert.True(onDisk.VoxelizeNewClouds);
                // The dialog's plane size field shows the restored value.
                Assert.Equal(1, dialog.PlaneDisplaySize.DisplayProperty.BuildingValue);

                // Cancel rolls the open settings back to where the dialog found them; the saved file keeps the defaults.
                dialog.OnCancel.Execute(null);
                await shown;
                Assert.True(JsonSettingsManager.RetrieveSettings(out onDisk));
                Assert.Equal(1, onDisk.PlaneDisplaySize);
            }
            finally
            {
                settings.PlaneDisplaySize = oldPlane;
                settings.VoxelizeNewClouds = oldVoxelize;
                Globals.InUnitTest = true;
                Globals.SettingsFilePath = oldFolder;
                c.RegisterInstance<IGarsaliaDialogService>(new HeadlessDialogService(), IfAlreadyRegistered.Replace);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
                facade.Dispose();
            }
        }
    }
}
