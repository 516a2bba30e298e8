using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Play_Toys;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PlayToys;
using UI.Injection;
using UI.Interfaces.Data;
using Xunit;

namespace BusinessLogic.Tests
{
    [Collection("Instrument jobs")]
    public class PlayListTests
    {
        /// <summary>
        /// An automation sequence with the fake instrument: two measurement targets (listed as they are made) and a
        /// tooling step added after them, played step by step.
        /// </summary>
        [Fact]
        public async Task Play_list_is_built_and_played_step_by_step()
        {
            var facade = await InstrumentStart.NewFacade();
            var instrument = await InstrumentStart.AddAndConnect(facade, "Fake_Tracker");
            var live = ((InstrumentToyViewModel)facade.WaitForToyToBeWrapped(instrument)).LiveInstrumentVM;
            var tip = live.SelectableTargetsViewModels.Select(t => t.SelectableTarget).Single(t => t.name == "RRR 1.5in Rad");
            await new SetSelectableTargetCommand(facade, instrument, tip).Run();

            var a = new CreatePointGroupCommand(facade);
            await a.Run();
            var b = new CreatePointGroupCommand(facade);
            await b.Run();
            var manager = facade.PlayToysManager;
            var addTooling = new AddPlayToyWithDataCommand<PlaySetTooling, Instrument>(facade, "Tooling", manager.ActivePlayList, instrument, "Add tooling step");
            await addTooling.Run();
            await facade.WaitForBuildingChangeQueueToCatchUp();
            Assert.Equal(new[] { a.NewToy.Name, b.NewToy.Name, "Tooling" }, manager.ActivePlayList.GetPlayToys().Select(p => p.Name));

            // The tooling step is set for the selected reflector's radius, as in its property panel.
            var toolingStep = (PlaySetToolingViewModel)facade.WaitForToyToBeWrapped(addTooling.NewToy);
            toolingStep.ToolingDefinition.ForProbeRadius = UnitOfLength.Convert(tip.radialOffset, live.InstUnits.LengthUnits, UnitOfLength.UnitType.Inch);

            var first = manager.ActivePlayList.GetPlayToys().First();
            var run = new RunPlayToyCommand(facade, first, true);
            await run.Run();
            Assert.True(run.LastException == null, run.LastException?.ToString());
            await InstrumentStart.Settle(facade, (InstrumentToyViewModel)live.InstToyVM);
            Assert.Same(a.NewToy, live.InstToyVM.MeasurementController.MeasurementTarget);
            await manager.PlayNext();
            Assert.Same(b.NewToy, live.InstToyVM.MeasurementController.MeasurementTarget);
            await manager.PlayNext();
            Assert.Same(addTooling.NewToy, manager.ActivePlayToy);
            Assert.Equal(toolingStep.ToolingDefinition.ForProbeRadius, live.ActiveTooling.ForProbeRadius);
            Assert.Contains(live.DefinedTooling, t => t.ToolingDefinition == live.ActiveTooling);
        }

        /// <summary>
        /// A play list of two measured points (each listed as it is made), a constructed point and a message, played from the start with the
        /// fake instrument: each step makes its point the measurement target, a take lands in it and the play goes on.
        /// </summary>
        [Fact]
        public async Task Play_list_of_measured_points_and_a_message_plays_through()
        {
            var facade = await InstrumentStart.NewFacade();
            var instrument = await InstrumentStart.AddAndConnect(facade, "Fake_Tracker");
            var vm = (InstrumentToyViewModel)facade.WaitForToyToBeWrapped(instrument);
            var a = new CreateConstructionCommand(facade, new PointBehavior(), true);
            await a.Run();
            var b = new CreateConstructionCommand(facade, new PointBehavior(), true);
            await b.Run();
            // A point made from planes takes no measurement: its step is passed over.
            await new CreateConstructionCommand(facade, new PointBehavior { DesiredConstructionMethod = ConstructionMethod.ThreePlaneIntersection }, true).Run();
            var manager = facade.PlayToysManager;
            var message = new AddPlayToyCommand<PlayInstruction>(facade, "Message", manager.ActivePlayList, "Add message step");
            await message.Run();
            await facade.WaitForBuildingChangeQueueToCatchUp();

            await manager.PlayNext();
            foreach (var point in new[] { a.NewToy, b.NewToy })
            {
                Assert.Same(point, vm.MeasurementController.MeasurementTarget);
                await new TakeInstrumentMeasurementCommand(facade, instrument.GetFirstHolderOfMe()).Run();
                await InstrumentStart.Settle(facade, vm);
                Assert.Single(InstrumentStart.Points(point));
            }
            Assert.Same(message.NewToy, manager.ActivePlayToy);
        }

        /// <summary>
        /// A save-report step set to save under its own name without overwriting keeps those choices in the saved
        /// project.
        /// </summary>
        [Fact]
        public async Task Save_report_step_keeps_its_file_choices_when_saved_and_reopened()
        {
            var facade = await InstrumentStart.NewFacade();
            var add = new AddPlayToyCommand<PlaySaveReport>(facade, "Save report", facade.PlayToysManager.ActivePlayList, "Add save report step");
            await add.Run();
            var step = (PlaySaveReportViewModel)facade.WaitForToyToBeWrapped(add.NewToy);
            // As in its property panel: prompting for a file name off, overwriting off.
            await facade.WaitForRefreshesToComplete();
            step.PromptForFilename.DisplayValue = false;
            step.OverwritePromptDisplay.DisplayValue = false;
            await facade.Settle();
            var path = Path.Combine(Path.GetTempPath(), "playlist-" + System.Guid.NewGuid() + ".sai");
            await facade.Save(path);

            await FacadelessRunner.RunNewFile();
            await new OpenFileUserAction(IoC.GetInstance<IFacade>(), path).ExecuteAsync();
            var opened = IoC.GetInstance<IFacade>();
            var reopened = (PlaySaveReportViewModel)opened.WaitForToyToBeWrapped(opened.Building.Root.GetSpecificDescendentToys<PlaySaveReport>().Single());
            Assert.False(reopened.PromptForFilename.DataSource());
            Assert.False(reopened.OverwritePromptDisplay.DataSource());
            File.Delete(path);
        }
    }
}
