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
        public Task OptionsDialog_FromTheTitleBar_OkSavesTheChangedSettingToItsFile_CancelWritesNothing()
            => WithOptionsDialogAndSettingsFolder(async (dialogs, settings) =>
            {
                var old = settings.VoxelizeNewClouds;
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
            });

        [Fact]
        public Task OptionsDialog_RestoreDefaults_SavesTheDefaultsAtOnce_TheyStayOnDiskAfterCancel()
            => WithOptionsDialogAndSettingsFolder(async (dialogs, settings) =>
            {
                // The colour rows refresh through the program's colour service, as the start registers it.
                DryCannoli.DryContainer.RegisterInstance<IColorService>(new ColorService(), IfAlreadyRegistered.Replace);
                settings.PlaneDisplaySize = 7;
                settings.VoxelizeNewClouds = false;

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
            });

        /// <summary>
        /// The options dialog made anew each time (as the start registers a non-shared [Export]) and shown by a
        /// closing headless window, in a new settings folder; the settings the tests change are put back afterwards.
        /// </summary>
        private static Task WithOptionsDialogAndSettingsFolder(Func<ClosingDialogService, ApplicationSettings, Task> test)
        {
            var dialogs = new ClosingDialogService();
            return WithDialogsAndSettingsFolder(dialogs, async (facade, folder) =>
            {
                DryCannoli.DryContainer.Register<IApplicationOptionsViewModel, ApplicationOptionsViewModel>(ifAlreadyRegistered: IfAlreadyRegistered.Replace);
                var settings = OverwriteSettingsProfile<ApplicationSettings>.Instance;
                var oldPlane = settings.PlaneDisplaySize;
                var oldVoxelize = settings.VoxelizeNewClouds;
                try
                {
                    await test(dialogs, settings);
                }
                finally
                {
                    settings.PlaneDisplaySize = oldPlane;
                    settings.VoxelizeNewClouds = oldVoxelize;
                }
            });
        }

        /// <summary>
        /// The container, services and active facade exactly as the other navigation tests set them up, dialogs
        /// shown by the given window, and a new settings folder that the settings managers write to.
        /// </summary>
        internal static async Task WithDialogsAndSettingsFolder(IGarsaliaDialogService dialogs, Func<UI.BusinessLogic.Facade.Facade, string, Task> test)
        {
            var facade = await NavigationJobsTests.NewActiveFacade();
            var c = DryCannoli.DryContainer;
            c.RegisterInstance(dialogs, IfAlreadyRegistered.Replace);

            var folder = Path.Combine(Path.GetTempPath(), "Navigation.Tests", Guid.NewGuid().ToString("N"));
            var oldFolder = Globals.SettingsFilePath;
            Globals.SettingsFilePath = folder;
            // The settings managers read and write nothing while a test framework is loaded.
            Globals.InUnitTest = false;
            try
            {
                await test(facade, folder);
            }
            finally
            {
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
