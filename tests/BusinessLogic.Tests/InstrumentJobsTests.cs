using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DryIoc;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Moq;
using UI.BusinessLogic;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Bindables.Instruments;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.InstrumentInterfaces;
using UI.Interfaces.Managers;
using UI.Interfaces.Settings.Instruments;
using UI.Settings.SettingsModels;
using Xunit;

namespace BusinessLogic.Tests
{
    /// <summary>A facade as FacadeManager makes it, with the fake instrument added and connected through the pipeline.</summary>
    internal static class InstrumentStart
    {
        public static Task<UI.BusinessLogic.Facade.Facade> NewFacade() => ManagedFacade.New(c =>
        {
            if (!c.IsRegistered(typeof(ISoundStage)))
                c.Register<ISoundStage, SoundStage>(Reuse.Singleton);
        });

        public static async Task<Instrument> AddAndConnect(UI.BusinessLogic.Facade.Facade facade, string modelId)
        {
            var add = new AddInstrumentCommand(facade, modelId);
            await add.Run();
            var instrument = add.NewToy;
            var connect = new ConnectInstrumentCommand(facade, new List<Instrument> { instrument });
            await connect.Run();
            Assert.Equal(new[] { instrument }, connect.ConnectedInstruments);
            return instrument;
        }

        /// <summary>Waits until the instrument's packets and the building changes they made are through.</summary>
        public static async Task Settle(UI.BusinessLogic.Facade.Facade facade, InstrumentToyViewModel vm)
        {
            await vm.LiveInstrumentVM.WaitForInstrumentChanges();
            await facade.WaitForBuildingChangeQueueToCatchUp();
        }

        public static List<TargetToy> Points(Toy parent) => parent.GetSpecificChildToysAndDrillContainers<TargetToy>().ToList();
    }

    /// <summary>Instrument jobs also switch unit-test mode off (see UnitTestModeSwitchedOff), so they too run alone.</summary>
    [CollectionDefinition("Instrument jobs", DisableParallelization = true)]
    public class InstrumentJobs { }

    [Collection("Instrument jobs")]
    public class InstrumentJobsTests
    {
        [Fact]
        public void Every_catalogued_instrument_is_listed_with_its_add_in()
        {
            // Unit tests read the catalogue twice (InstrumentManager's static start and Initialize).
            var listed = InstrumentManager.GetAllAddinInfo();
            Assert.Equal(22, listed.Select(i => i.ModelId).Distinct().Count());
            Assert.All(listed, i => Assert.NotNull(i.AddIn));
            Assert.Equal(new[] { "Alrinor", "Faro", "API", "Hexagon", "Simulator" }, InstrumentManager.AvailableManufacturers.Select(m => m.Name).Distinct());
        }

        [Fact]
        public async Task Fake_tracker_from_the_list_is_connected_configured_pointed_moved_levelled_jumped_and_swapped()
        {
            var facade = await InstrumentStart.NewFacade();

            // Added from the program's instrument list (the add-instrument dialog's view-model), then connected.
            var dialog = new AddInstrumentViewModel(false);
            dialog.Manufacturers.CurrentSelection = dialog.Manufacturers.AvailableOptionsList.Cast<IInstrumentOem>().First(m => m.Name == "Simulator");
            Assert.Equal("Fake Tracker", dialog.CurrentInstrument.Name);
            await dialog.FinishAddInstrumentDialog(false);
            var instrument = facade.Building.Root.GetSpecificDescendentToys<Instrument>().Single();
            Assert.Equal("Fake_Tracker", instrument.InterfacePlugInID);
            await new ConnectInstrumentCommand(facade, new List<Instrument> { instrument }).Run();
            var vm = (InstrumentToyViewModel)facade.WaitForToyToBeWrapped(instrument);
            Assert.True(vm.Connected);
            Assert.Equal("Fake_Tracker", vm.ConnectionAttributes.modelID);

            // Configure: the add-in's connection parameters, as the configure dialog loads them.
            var attributes = InstrumentConnectionViewModel.GetConnectionParameters(vm.AddInHelper);
            Assert.Equal("Fake_Tracker", attributes.modelID);

            // Point the instrument at a building point: it drives there (in its own units).
            var point = new PointInstrumentCommand(facade, instrument, new NVector(20, 30, 40));
            await point.Run();
            Assert.True((bool)point.LastResult);
            Assert.True(vm.LiveInstrumentVM.LiveInstrument.GetLastDrivenPoint(out var driven));
            // The instrument stands at (-24, 24, 0) as added; building inches, instrument metres.
            Assert.True(driven.IsEqualWithinTolerance(new NVector(44 * 0.0254, 6 * 0.0254, 40 * 0.0254), 1e-9), driven.ToString());

            // Move it: the transform is set on the instrument.
            var xform = new NTransform();
            xform.SetTranslation(new NVector(100, 200, 0));
            await new SetInstrumentTransformCommand(facade, new[] { instrument }, xform).Run();
            Assert.True(instrument.InstTrans.GetTranslation().IsEqualWithinTolerance(new NVector(100, 200, 0), 1e-9));

            // Level compensator through the pipeline.
            var level = new SetLevelCompensatorCommand(facade, instrument, true);
            await level.Run();
            Assert.Null(level.LastException);

            // Jump: a new instrument takes over the connection, 12 over in X and Y.
            var jump = new JumpInstrumentCommand(facade, new JumpInstrumentInstruction(instrument));
            await jump.Run();
            Assert.True(jump.LastException == null, jump.LastException?.ToString());
            var jumped = jump.DesinationResults.Single();
            Assert.False(vm.Connected);
            Assert.True(((InstrumentToyViewModel)facade.WaitForToyToBeWrapped(jumped)).Connected);
            Assert.True(jumped.InstTrans.GetTranslation().IsEqualWithinTolerance(new NVector(112, 212, 0), 1e-9));

            // Swap: the unconnected instrument gets the configured attributes and connects with them.
            await new SwapInstrumentCommand(facade, new Dictionary<Instrument, GARSALIA.Instruments.ConnectionAttributes> { { instrument, attributes } }).Run();
            Assert.True(vm.Connected);
        }

        [Fact]
        public async Task Getting_started_adds_no_instrument_while_none_is_picked()
        {
            var facade = await InstrumentStart.NewFacade();
            // An instrument picked earlier in the add-instrument dialog is the last selected one.
            var dialog = new AddInstrumentViewModel(false);
            dialog.Manufacturers.CurrentSelection = dialog.Manufacturers.AvailableOptionsList.Cast<IInstrumentOem>().First(m => m.Name == "Simulator");
            Assert.NotNull(dialog.CurrentInstrument);

            // Getting started opens on the None manufacturer: nothing is chosen, so nothing can be saved or added.
            var gettingStarted = new AddInstrumentViewModel(true);
            Assert.False(gettingStarted.ValidManufacturerIsSelected);
            Assert.Null(gettingStarted.CurrentInstrument);
            Assert.False(gettingStarted.OnSave.CanExecute(null));
            await gettingStarted.FinishAddInstrumentDialog(false);
            Assert.Empty(facade.Building.Root.GetSpecificDescendentToys<Instrument>());
        }

        [Fact]
        public async Task Custom_CTE_entered_per_display_degree_is_kept_per_building_degree()
        {
            var facade = await InstrumentStart.NewFacade();
            var add = new AddInstrumentCommand(facade, "Fake_Tracker");
            await add.Run();
            var vm = (InstrumentToyViewModel)facade.WaitForToyToBeWrapped(add.NewToy);
            // Temperatures shown in Celsius; the building keeps them in Fahrenheit.
            facade.Settings.UnitsProfile.TemperatureUnits = UnitOfTemperature.UnitType.Celsius;

            // The scale-from-CTE dialog: a custom material of 0.0000117 per degree Celsius, applied.
            var dialog = new ScaleCTEViewModel(facade, vm);
            Assert.NotNull(dialog.ScaleFactorDisplay);
            // An entry made while the dialog refreshes is taken as the refresh's own, so each waits for the refreshes.
            await facade.WaitForRefreshesToComplete();
            dialog.MaterialsDisplayDisplay.CurrentSelection = Materials.Custom;
            await facade.CommandRunner.WaitForQueueToEmpty();
            await facade.WaitForRefreshesToComplete();
            dialog.SelectedMaterialCTE.BindableText = "0.0000117";
            await facade.CommandRunner.WaitForQueueToEmpty();
            await facade.WaitForRefreshesToComplete();
            dialog.OnApply.Execute(null);
            for (var i = 0; i < 100 && vm.CalculatorSetting.CustomCte == 0; i++)
                await Task.Delay(50);

            // Kept per degree Fahrenheit (5/9 of it), so the dialog opened again shows what was entered.
            Assert.Equal(0.0000065, vm.CalculatorSetting.CustomCte, 12);
            Assert.Equal(0.0000117, new ScaleCTEViewModel(facade, vm).SelectedMaterialCTE.DisplayValue.Value.Value, 12);
        }

        [Fact]
        public async Task Trackers_scanners_and_arms_take_their_kind_from_the_catalogue_class()
        {
            var facade = await InstrumentStart.NewFacade();
            foreach (var (model, icon) in new[] { ("Alrinor AT960", "TrackerTreeIcon"), ("Alrinor ATS600", "RoomScannerTreeIcon"), ("Faro_Edge", "ArmTreeIcon") })
            {
                var add = new AddInstrumentCommand(facade, model);
                await add.Run();
                var vm = (InstrumentToyViewModel)facade.WaitForToyToBeWrapped(add.NewToy);
                // The "Draw lines of sight" toggle shows, and the probe's line of sight is drawn, only where this holds.
                Assert.True(vm.LinesOfSightMakeSense, model);
                Assert.Equal(icon, vm.IconResource);
            }
        }

        [Fact]
        public async Task Measurements_land_in_the_target_are_remeasured_and_automeasured_in_passes()
        {
            var facade = await InstrumentStart.NewFacade();
            var instrument = await InstrumentStart.AddAndConnect(facade, "Fake_Tracker");
            var vm = (InstrumentToyViewModel)facade.WaitForToyToBeWrapped(instrument);

            // A new point group becomes the measurement target; a measurement lands in it as P1.
            var group = new CreatePointGroupCommand(facade);
            await group.Run();
            Assert.Same(group.NewToy, vm.MeasurementController.MeasurementTarget);
            await new TakeInstrumentMeasurementCommand(facade, instrument.GetFirstHolderOfMe()).Run();
            await InstrumentStart.Settle(facade, vm);
            Assert.Equal("P1", InstrumentStart.Points(group.NewToy).Single().Name);

            // Another target, then remeasuring the group: its measured point goes and it is the target again.
            var other = new CreatePointGroupCommand(facade);
            await other.Run();
            Assert.Same(other.NewToy, vm.MeasurementController.MeasurementTarget);
            await new RemeasureCommand(facade, new List<Toy> { group.NewToy }).Run();
            await InstrumentStart.Settle(facade, vm);
            Assert.Empty(InstrumentStart.Points(group.NewToy));
            Assert.Same(group.NewToy, vm.MeasurementController.MeasurementTarget);
            await new TakeInstrumentMeasurementCommand(facade, instrument.GetFirstHolderOfMe()).Run();
            await InstrumentStart.Settle(facade, vm);
            Assert.Single(InstrumentStart.Points(group.NewToy));

            // Automeasure of the group's point, two passes: the instrument drives to it and measures it in each.
            var auto = new AddAutoMeasureCommand(facade, instrument) { Sources = new List<Toy> { group.NewToy } };
            await auto.Run();
            await new StartMultiPassMeasurementCommand(facade, auto.NewToy, 2, 0).Run();
            await InstrumentStart.Settle(facade, vm);
            var passes = auto.NewToy.GetMeasurementCycles();
            Assert.Equal(new[] { "Pass1", "Pass2" }, passes.Select(p => p.Name));
            Assert.All(passes, p => Assert.Equal("P1", InstrumentStart.Points(p).Single().Name));
        }

        [Fact]
        public async Task A_cloud_target_that_already_holds_a_first_pass_offers_the_next_pass_name()
        {
            var facade = await InstrumentStart.NewFacade();
            var instrument = await InstrumentStart.AddAndConnect(facade, "Fake_Tracker");
            var vm = (InstrumentToyViewModel)facade.WaitForToyToBeWrapped(instrument);
            var bld = facade.Building;
            var bundle = (CloudBundle)bld.AddCloudBundle(bld.Root, "Scan", true).GetToy();
            bld.AddMeasuredPointCloud(bundle.GetScanBucket(), UI.Localization.Strings.Pass1);

            await new SetMeasurementTargetCommand(facade, instrument, bundle).Run();
            Assert.Equal(UI.Localization.Strings.Pass1.IncrementName(), vm.MeasurementController.NextMeasurementName);
        }

        [Fact]
        public async Task Pointing_again_and_undoing_drives_the_instrument_back_to_the_point_before()
        {
            var facade = await InstrumentStart.NewFacade();
            var instrument = await InstrumentStart.AddAndConnect(facade, "Fake_Tracker");
            var live = ((InstrumentToyViewModel)facade.WaitForToyToBeWrapped(instrument)).LiveInstrumentVM.LiveInstrument;
            await new PointInstrumentCommand(facade, instrument, new NVector(20, 30, 40)).Run();
            Assert.True(live.GetLastDrivenPoint(out var first));

            var again = new PointInstrumentCommand(facade, instrument, new NVector(50, 10, 5));
            await again.Run();
            Assert.True((bool)again.LastResult);
            await facade.Undo();
            Assert.True(live.GetLastDrivenPoint(out var back));
            Assert.True(back.IsEqualWithinTolerance(first, 1e-9), back.ToString());
        }

        [Fact]
        public async Task Tooling_must_fit_the_selected_probe_and_its_radius_edit_undoes()
        {
            var facade = await InstrumentStart.NewFacade();
            var instrument = await InstrumentStart.AddAndConnect(facade, "Fake_Tracker");
            var live = ((InstrumentToyViewModel)facade.WaitForToyToBeWrapped(instrument)).LiveInstrumentVM;

            // Select a reflector of the add-in's list through the pipeline.
            var tip = live.SelectableTargetsViewModels.Select(t => t.SelectableTarget).Single(t => t.name == "RRR 0.5in Rad");
            await new SetSelectableTargetCommand(facade, instrument, tip).Run();
            Assert.Equal("RRR 0.5in Rad", live.CurrentTip?.SelectableTarget.name);

            // Tooling is held for a probe radius in inches: one for another radius is refused.
            var radius = UnitOfLength.Convert(tip.radialOffset, live.InstUnits.LengthUnits, UnitOfLength.UnitType.Inch);
            var wrong = new SetToolingCommand(facade, instrument, new ToolingDefinition { ForProbeRadius = radius * 2, ToolingDefinitionType = new PinNestToolingType(0.25, 0.5) });
            await wrong.Run();
            Assert.IsType<CommandFailureException>(wrong.LastException);
            var tooling = new ToolingDefinition { ForProbeRadius = radius, ToolingDefinitionType = new PinNestToolingType(0.25, 0.5) };
            await new SetToolingCommand(facade, instrument, tooling).Run();
            Assert.Same(tooling, live.ActiveTooling);

            await new SetToolingProbeRadiusCommand(facade, instrument, tooling, 0.75, null).Run();
            Assert.Equal(0.75, tooling.ForProbeRadius);
            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            Assert.Equal(radius, tooling.ForProbeRadius);
        }

        [Fact]
        public async Task Undoing_the_instrument_chosen_for_a_new_alignment_takes_it_off_the_alignment()
        {
            var facade = await InstrumentStart.NewFacade();
            var add = new AddInstrumentCommand(facade, "Fake_Tracker");
            await add.Run();
            // As the alignment prompts do it: the alignment is made without an instrument, then one is chosen for it.
            var alignment = new AddAlignmentCommand(facade, null, new AlignmentBestFit());
            await alignment.Run();
            await new SetInstrumentForAlignmentCommand(facade, alignment.NewToy, add.NewToy).Run();
            Assert.Same(add.NewToy, alignment.NewToy.GetInstrument());

            await facade.Undo();
            Assert.Null(alignment.NewToy.GetInstrument());
        }

        [Fact]
        public async Task Swapping_to_a_model_without_an_add_in_leaves_the_instrument_as_it_was()
        {
            var facade = await InstrumentStart.NewFacade();
            var add = new AddInstrumentCommand(facade, "Fake_Tracker");
            await add.Run();
            var vm = (InstrumentToyViewModel)facade.WaitForToyToBeWrapped(add.NewToy);
            var attributes = vm.ConnectionAttributes.MakeCopy();
            attributes.modelID = "No_Such_Model";

            var swap = new SwapInstrumentCommand(facade, new Dictionary<Instrument, GARSALIA.Instruments.ConnectionAttributes> { { add.NewToy, attributes } });
            await swap.Run();
            Assert.IsType<ArgumentOutOfRangeException>(swap.LastException);
            Assert.Equal("Fake_Tracker", add.NewToy.InterfacePlugInID);
            Assert.Equal("Fake_Tracker", vm.ConnectionAttributes.modelID);
        }

        [Fact]
        public async Task A_scan_triggered_with_the_scanner_switched_on_in_the_fake_window_lands_as_a_cloud()
        {
            var facade = await InstrumentStart.NewFacade();
            // Connected outside unit-test mode, the fake opens its own window (under Xvfb), not the headless stand-in.
            if (!DryCannoli.DryContainer.IsRegistered(typeof(ILicenseAndAnalyticsWrapper)))
                DryCannoli.DryContainer.RegisterInstance(new Mock<ILicenseAndAnalyticsWrapper>().Object);
            Globals.InUnitTest = false;
            Instrument instrument;
            try { instrument = await InstrumentStart.AddAndConnect(facade, "Fake_Tracker"); }
            finally { Globals.InUnitTest = true; }
            var vm = (InstrumentToyViewModel)facade.WaitForToyToBeWrapped(instrument);

            // The user ticks "Scanner on" in the fake's window: the instrument is in scan mode.
            var form = Application.OpenForms.OfType<Form>().Single(f => f.Text == "Fake Instrument");
            var scannerOn = form.Controls.OfType<CheckBox>().Single(c => c.Text == "Scanner on");
            form.Invoke(new Action(() => scannerOn.Checked = true));
            await InstrumentStart.Settle(facade, vm);
            Assert.Equal(InstrumentMeasurementType.Scan, vm.LiveInstrumentVM.MeasureMode);

            // Begin and end of the scan: the lines it sent land as one measured cloud in a new cloud.
            await new ScanTriggerCommand(facade, instrument, true).Run();
            await Task.Delay(600);
            await new ScanTriggerCommand(facade, instrument, false).Run();
            await InstrumentStart.Settle(facade, vm);
            await InstrumentStart.Settle(facade, vm);
            var bundle = facade.Building.Root.GetSpecificDescendentToys<CloudBundle>().Single();
            Assert.True(bundle.GetSpecificDescendentToys<MeasuredCloudToy>().Single().ComputePointCount() > 0);
        }
    }
}
