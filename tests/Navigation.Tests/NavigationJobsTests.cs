/*
 * Holds the shared headless setup for the navigation tests and several ribbon and dialog tests.
 * HeadlessDialogService loads a view model and completes when it asks to close, and HeldKeys
 * stands in for the keyboard. NewActiveFacade starts the container once per process, then builds,
 * initialises and registers a fresh facade as the active one. The tests cover a shift-click
 * feature build through the undoable command runner, the default-units dialog's cancel and apply,
 * the pressure unit names, and a GDT dialog that writes the settings file. Because the container,
 * facade and settings profiles are static, parallel test runs are disabled and each test restores
 * what it changes in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DryIoc;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using Prism.Events;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using UI.Localization;
using UI.Navigation.ViewModels.Dialog;
using UI.Navigation.ViewModels.Ribbon;
using UI.Settings;
using UI.Settings.Base;
using Xunit;
using Strings = UI.Localization.Strings;

// The container, the active facade and the settings profiles are process-wide: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Navigation.Tests
{
    /// <summary>A window that opens at once and closes when its view-model asks (the view's part in ViewBoss.Show).</summary>
    internal class HeadlessDialogService : IGarsaliaDialogService
    {
        /// <summary>
        /// The task completes on the first CloseDialog. TrySetResult ignores later closes.
        /// </summary>
        public Task ShowDialog(IDriveDialog viewModel, IGarsaliaWindow owner = null, bool useDefaultOwner = true)
        {
            var closed = new TaskCompletionSource<bool>();
            Show(viewModel, () => closed.TrySetResult(true), owner, useDefaultOwner);
            return closed.Task;
        }

        public Task ShowDialog<TViewType>(IGarsaliaWindow owner = null, bool useDefaultOwner = true) where TViewType : class, IDriveDialog
            => throw new NotSupportedException();

        public void Show(IDriveDialog viewModel, Action onClose = null, IGarsaliaWindow owner = null, bool useDefaultOwner = true)
        {
            // Only ViewBoss view models can be shown here; any other type throws on the cast.
            var vm = (ViewBoss)viewModel;
            // Subscribed before Load, so a close raised during loading still completes the task.
            vm.CloseDialog += (s, e) => onClose?.Invoke();
            vm.Load();
        }

        public void Show<TViewType>(Action onClose = null, IGarsaliaWindow owner = null, bool useDefaultOwner = true) where TViewType : class, IDriveDialog
            => throw new NotSupportedException();
    }

    /// <summary>The keyboard as the ribbon reads it at click time.</summary>
    internal class HeldKeys : IKeyboardHelper
    {
        public ModifierKeys Held;
        /// <summary>
        /// Every bit of modifier must be held, and None is never reported pressed. With Held =
        /// Shift, asking for Shift gives true and Shift|Control gives false.
        /// </summary>
        public bool IsModifierKeyPressed(ModifierKeys modifier) => (Held & modifier) == modifier && modifier != ModifierKeys.None;
        public Key ToKey(object key) => (Key)key;
    }

    public class NavigationJobsTests
    {
        /// <summary>
        /// Static because the container registration at 515 happens once per process, so this same
        /// instance serves every test. Tests set Held and reset it in finally.
        /// </summary>
        private static readonly HeldKeys keys = new HeldKeys();

        /// <summary>The services the start registers, and a facade made as FacadeManager makes it and makes it the active one.</summary>
        internal static async Task<UI.BusinessLogic.Facade.Facade> NewActiveFacade()
        {
            // The container and its services are created only on the first call; later calls reuse
            // them, including the event aggregator.
            if (IoC.Current == null)
            {
                DryCannoli.Start();
                var c = DryCannoli.DryContainer;
                c.RegisterInstance<IEventAggregator>(new EventAggregator());
                c.RegisterInstance<IAppProjectNotify>(new AppProjectNotifier());
                c.RegisterInstance<IDispatcher>(new ContextDispatcher());
                c.RegisterInstance<IGarsaliaDialogService>(new HeadlessDialogService());
                c.RegisterInstance<IKeyboardHelper>(keys);
            }
            // The steps follow FacadeManager's order: root cubby, then Initialize, then waiting
            // for the building change queue, before anything reads the building.
            var facade = new UI.BusinessLogic.Facade.Facade(new MetrologyBuilding(), false);
            facade.SetRootCubby();
            facade.Initialize();
            await facade.WaitForBuildingChangeQueueToCatchUp();
            // Replace makes each new facade the active one, even though an earlier test registered
            // its own.
            DryCannoli.DryContainer.RegisterInstance<IFacade>(facade, IfAlreadyRegistered.Replace);
            return facade;
        }

        [Fact]
        public async Task FeaturesRibbon_ShiftClick_BuildsTheFeatureFromTheSelection_ThroughTheUndoableRunner()
        {
            var facade = await NewActiveFacade();
            var bld = facade.Building;
            // Points (1,2,3) and (3,4,5). Their coordinate-wise average, (2,3,4), is the value
            // checked at 544.
            var a = bld.AddPoint(bld.Root, "A", new NVector(1, 2, 3));
            var b = bld.AddPoint(bld.Root, "B", new NVector(3, 4, 5));
            // The points must reach the facade before they can be wrapped into tree nodes.
            await facade.WaitForBuildingChangeQueueToCatchUp();
            // Each toy is wrapped as a tree node for the selection manager. Two nodes must be
            // selected for the feature to be built from them.
            await facade.SelectionManager.SetSelection(new[] { a, b }.Select(x => (IDataTreeNode)facade.WaitForCubbyToBeWrapped(x)).ToList(), SelectionSource.User);
            Assert.Equal(2, facade.SelectionManager.SelectedCubbies.Count);

            // The ribbon reads the keys when the command runs, so Shift must be held before
            // Execute.
            keys.Held = ModifierKeys.Shift;
            try
            {
                new FeaturesRibbonViewModel().OnCreatePointFeature.Execute(null);
                await facade.CommandRunner.WaitForQueueToEmpty();
                // Single fails unless exactly one point construction exists among all toys.
                var feature = bld.GenerateSerialNumberDictionaryForAllToys().Values.OfType<GeometryConstruction>().Single(t => t.Behavior is PointBehavior);
                // The sweep and the queue wait let the feature's actual point be computed before
                // it is read.
                await facade.DemandDirtSweep();
                await facade.WaitForBuildingChangeQueueToCatchUp();
                Assert.True(((PointToy)feature.GetActual()).GetNVector().IsEqualWithinTolerance(new NVector(2, 3, 4), 1e-9));
                // Undo being available shows the build went through the undoable runner.
                Assert.True(facade.CommandRunner.Undoer.CanUndo);
            }
            finally
            {
                // Reset so later tests see no modifier held, since the keys instance is shared.
                keys.Held = ModifierKeys.None;
                facade.Dispose();
            }
        }

        [Fact]
        public async Task DefaultUnitsDialog_ChangesTheDefaultUnitsAtOnce_CancelRestoresThem_ApplyKeepsThem()
        {
            var facade = await NewActiveFacade();
            var settings = OverwriteSettingsProfile<ApplicationSettings>.Instance;
            // Starts from a known unit. The finally block sets it back for the other tests.
            settings.LengthUnits = UnitOfLength.UnitType.Millimeter;
            try
            {
                var dialog = new DefaultUnitsProfileViewModel();
                // Show returns a task that completes when the dialog closes. It is awaited only
                // after a button is pressed.
                var shown = dialog.Show();
                dialog.Options.LengthUnits.CurrentSelection = UnitOfLength.UnitType.Meter;
                // The selection writes through to the settings at once, before Apply or Cancel.
                Assert.Equal(UnitOfLength.UnitType.Meter, settings.LengthUnits);
                dialog.OnCancel.Execute(null);
                await shown;
                // Cancel put the unit back to Millimeter.
                Assert.Equal(UnitOfLength.UnitType.Millimeter, settings.LengthUnits);

                dialog = new DefaultUnitsProfileViewModel();
                shown = dialog.Show();
                dialog.Options.LengthUnits.CurrentSelection = UnitOfLength.UnitType.Meter;
                dialog.OnApply.Execute(null);
                await shown;
                // After Apply, Meter stays.
                Assert.Equal(UnitOfLength.UnitType.Meter, settings.LengthUnits);
            }
            finally
            {
                settings.LengthUnits = UnitOfLength.UnitType.Millimeter;
                facade.Dispose();
            }
        }

        [Fact]
        public async Task UnitsDialogs_NameThePressureUnitsTheSettingsAndTheWeatherDisplayUse()
        {
            var facade = await NewActiveFacade();
            try
            {
                var dialog = new DefaultUnitsProfileViewModel();
                // The dialog must be shown before its option rows are read. It is cancelled
                // afterwards so nothing is kept.
                var shown = dialog.Show();
                // PSI: the settings' default and the dialog's first pressure unit
                Assert.Equal(Strings.PsiAbsolute.Translate(), dialog.Options.PressureUnits.OptionName(UnitOfPressure.UnitType.PSI));
                dialog.OnCancel.Execute(null);
                await shown;

                // Torr: the weather display's unit, offered by the first-start wizard
                var wizard = new UI.Navigation.ViewModels.GettingStartedViewModel();
                // The wizard's pressure list names Torr with the millimetres-of-mercury text.
                Assert.Equal(Strings.MillimetersofMercury.Translate(), wizard.PressureUnitType.OptionName(UnitOfPressure.UnitType.Torr));
            }
            finally
            {
                facade.Dispose();
            }
        }

        [Fact]
        public async Task DefaultGdtDialog_SavesTheChosenMethodToTheSettingsFile_CancelSavesTheOldOneBack()
        {
            var facade = await NewActiveFacade();
            // A unique temporary folder, so earlier runs' files do not affect the result.
            var folder = Path.Combine(Path.GetTempPath(), "Navigation.Tests", Guid.NewGuid().ToString("N"));
            var oldFolder = Globals.SettingsFilePath;
            Globals.SettingsFilePath = folder;
            // The settings managers read and write nothing while a test framework is loaded.
            Globals.InUnitTest = false;
            try
            {
                var old = OverwriteSettingsProfile<GDTSettings>.Instance.GDTEvaluationMethod;
                // Picks whichever of the two methods is not current, so the change is always real.
                var chosen = old == GDTEvaluationMethods.ISO2012 ? GDTEvaluationMethods.ASME2009 : GDTEvaluationMethods.ISO2012;

                var dialog = new DefaultGdtOptionsViewModel();
                var shown = dialog.Show();
                dialog.Options.GdtEvaluationMethod = chosen;
                // The file is written as soon as the option changes, before the dialog closes.
                Assert.True(JsonSettingsManager.RetrieveSettings(out GDTSettings onDisk));
                Assert.Equal(chosen, onDisk.GDTEvaluationMethod);

                dialog.OnCancel.Execute(null);
                await shown;
                // Cancel restores the old method in memory and also writes it back to the file.
                Assert.Equal(old, OverwriteSettingsProfile<GDTSettings>.Instance.GDTEvaluationMethod);
                Assert.True(JsonSettingsManager.RetrieveSettings(out onDisk));
                Assert.Equal(old, onDisk.GDTEvaluationMethod);
            }
            finally
            {
                // Restores the test flag and folder before deleting the folder and disposing the
                // facade, so later tests write nothing to disk.
                Globals.InUnitTest = true;
                Globals.SettingsFilePath = oldFolder;
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
                facade.Dispose();
            }
        }
    }
}
