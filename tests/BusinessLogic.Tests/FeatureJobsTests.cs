/*
 * Drives feature-creating commands and feature view models against a facade from
 * ManagedFacade.New, and checks what the building, view models and undo history hold afterwards.
 * Inputs are built straight on the facade's building, commands are run through Run or the command
 * runner, and Settle or the facade's wait methods come before any result is read, because building
 * changes and refreshes are processed on a queue. One test sets up the dialog-service mock that
 * ManagedFacade registers once, so it captures what the editor opens on and resets the mock in a
 * finally block. The ContainerMap test feeds the map reflected properties and attributes instead
 * of running a command.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Moq;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using Xunit;

namespace BusinessLogic.Tests
{
    /// <summary>
    /// Sharing this collection name with FileJobsTests makes xUnit run both classes one after
    /// another; each ManagedFacade.New reads back whichever facade the container currently hands
    /// out, so these tests must not overlap.
    /// </summary>
    [Collection("Managed facade")]
    public class FeatureJobsTests
    {
        [Fact]
        public async Task FeaturesOfEachKindPointGroupsOffsetsAndPatterns()
        {
            var facade = await ManagedFacade.New();
            var bld = facade.Building;
            // Each behavior is kept as an instance so the loop can check that the new toy holds
            // that very object (Assert.Same), not an equal one.
            var kinds = new ConstructionBehavior[]
            {
                new CircleBehavior(), new ConeBehavior(), new CylinderBehavior(), new EllipseBehavior(), new LineBehavior(),
                new ParaboloidBehavior(), new PlaneBehavior(), new SlotBehavior(), new SphereBehavior(), new TorusBehavior(),
                new AutoFeatureBehavior(),
            };
            foreach (var kind in kinds)
            {
                var cmd = new CreateConstructionCommand(facade, kind, false);
                await cmd.Run();
                Assert.Same(kind, cmd.NewToy.Behavior);
            }
            // AutoFeatureBehavior is used once, so its construction is expected under its
            // descriptive name with the suffix 1; undo takes away only this last construction, and
            // redo brings it back.
            var last = kinds.Last().DescriptiveName + "1";
            Assert.Contains(last, facade.Names());
            await facade.Undo();
            Assert.DoesNotContain(last, facade.Names());
            await facade.Redo();
            Assert.Contains(last, facade.Names());

            // A point feature from two measured points is their mean: no fit is needed.
            var a = bld.AddPoint(bld.Root, "A", new NVector(1, 2, 3));
            var b = bld.AddPoint(bld.Root, "B", new NVector(3, 4, 5));
            var point = new CreateConstructionCommand(facade, new PointBehavior(), false, inputCubbies: new List<Cubby> { a, b });
            await point.Run();
            // Settle is needed before ComputationValid is read, because the construction is
            // computed only after the queued changes and the dirt sweep have run.
            await facade.Settle();
            Assert.True(point.NewToy.ComputationValid);
            // (1+3)/2, (2+4)/2, (3+5)/2 gives (2, 3, 4); GetActual reaches the point toy behind
            // the construction.
            var mean = ((PointToy)point.NewToy.GetActual()).GetNVector();
            Assert.True(mean.IsEqualWithinTolerance(new NVector(2, 3, 4), 1e-9));

            // A least-squares plane stops behind the optimisation library's licence.
            var c = bld.AddPoint(bld.Root, "C", new NVector(0, 5, 0));
            var plane = new CreateConstructionCommand(facade, new PlaneBehavior(), false, inputCubbies: new List<Cubby> { a, b, c });
            await plane.Run();
            await facade.Settle();
            // The plane construction is still created; only its computation is reported as not
            // valid.
            Assert.False(plane.NewToy.ComputationValid);

            var group = new CreatePointGroupCommand(facade, inputs: new[] { a, b }, setMeasurementTarget: false, addPlayToy: false);
            await group.Run();
            // A non-null first new cubby shows that the group was added to the building.
            Assert.NotNull(group.FirstNewCubbyCreated);

            var offsets = new MakeOffsetCopiesCommand(facade, (PhysicalToy)a.GetToy(),
                new OffsetCopySettings { NumberOfCopies = 3, OffsetTransform = new NTransform(new NVector(10, 0, 0)) }, false, "Offsets");
            await offsets.Run();
            var copies = offsets.NewCubbiesCreated.Select(x => x.GetToy()).OfType<PointToy>().Select(p => p.GetNVector().X).ToList();
            // Point A has x = 1 and each copy adds one more 10-in-X offset, so the three copies
            // come out in order at 11, 21 and 31.
            Assert.Equal(new[] { 11.0, 21.0, 31.0 }, copies);

            var pattern = new CreatePatternCommand(facade, new List<Toy> { point.NewToy });
            await pattern.Run();
            // The pattern is built from the mean-point construction, so its features bucket is
            // expected to hold exactly one construction.
            Assert.Single(pattern.NewToy.GetFeaturesBucket().GetSpecificChildToysAndDrillContainers<Construction>());
        }

        /// <summary>A drift check's reference list follows the tree's selection as it moves from one reference point to another.</summary>
        [Fact]
        public async Task ReferenceListSelectionMovesWithTheTreesSelection()
        {
            var facade = await ManagedFacade.New();
            var bld = facade.Building;
            var inst = new Instrument();
            bld.AddInstrument(bld.Root, "Tracker", inst);
            var drift = new DriftCheck();
            bld.AddDriftCheck(bld.Root, "Drift", inst, drift);
            // The points go into the drift check's touchstone bucket, which is what its reference
            // list displays.
            var a = bld.AddPoint(drift.GetTouchstoneBucket(), "A", new NVector(1, 0, 0));
            var b = bld.AddPoint(drift.GetTouchstoneBucket(), "B", new NVector(0, 1, 0));
            await facade.Settle();
            // The cast fixes the drift check's view-model type; the list is taken once and then
            // read after each selection change.
            var list = ((PointGroupMeasurementViewModel<DriftCheck>)facade.WaitForToyToBeWrapped(drift)).TouchstonePoints.TouchstonePointsDisplay;

            await facade.SelectionManager.SetSelection((IDataTreeNode)facade.WaitForCubbyToBeWrapped(a), SelectionSource.User);
            Assert.Same(facade.WaitForToyToBeWrapped(a.GetToy()), list.SelectedItems.Single());
            await facade.SelectionManager.SetSelection((IDataTreeNode)facade.WaitForCubbyToBeWrapped(b), SelectionSource.User);
            Assert.Same(facade.WaitForToyToBeWrapped(b.GetToy()), list.SelectedItems.Single());
        }

        /// <summary>
        /// Create on a point without a normal, while the program is still busy with an earlier command, gives the point
        /// the working frame's z axis and then opens the normal's editor on it.
        /// </summary>
        [Fact]
        public async Task CreateNormalOpensItsEditorOnceThePointHasTheDefaultNormal()
        {
            var facade = await ManagedFacade.New();
            var bld = facade.Building;
            var point = (PointToy)bld.AddPoint(bld.Root, "P", new NVector(1, 2, 3)).GetToy();
            await facade.Settle();
            // The completion source records point.Normal at the moment the editor is shown, so the
            // test sees whether the default normal was set before the dialog opened.
            var normalWhenShown = new TaskCompletionSource<NUnitVector>();
            var dialogs = Mock.Get(IoC.GetInstance<IGarsaliaDialogService>());
            // Mock.Get works because ManagedFacade registered a Moq object for
            // IGarsaliaDialogService; the Returns call keeps ShowDialog from returning a null
            // task.
            dialogs.Setup(d => d.ShowDialog(It.IsAny<EditNormalVectorViewModel>(), It.IsAny<IGarsaliaWindow>(), It.IsAny<bool>()))
                .Callback(() => normalWhenShown.TrySetResult(point.Normal)).Returns(Task.CompletedTask);
            try
            {
                var busy = new TaskCompletionSource<bool>();
                // OnDo returns a task that stays unfinished until busy.SetResult, so the runner is
                // still occupied while CreateNormal executes.
                var earlier = facade.CommandRunner.Run(new GenericCommand(facade) { OnDo = () => busy.Task });
                await PointNormalBindable.GetPointNormalBindable(facade, point).CreateNormal.ExecuteCommand.ExecuteAsync();
                busy.SetResult(true);
                await earlier;

                // The 10-second delay bounds the wait: if the editor never opens, the delay wins
                // and Assert.Same fails instead of the test hanging.
                Assert.Same(normalWhenShown.Task, await Task.WhenAny(normalWhenShown.Task, Task.Delay(10000)));
                Assert.NotNull(normalWhenShown.Task.Result);
                Assert.True(normalWhenShown.Task.Result.IsEqualWithinTolerance(bld.Converter.WorkingFrame.GetZAxis()));
            }
            finally
            {
                // Reset drops the setup and callback from the shared mock, so later tests do not
                // capture into this point.
                dialogs.Reset();
            }
        }

        [Fact]
        public async Task A_new_slot_is_named_and_shown_round_as_it_is_drawn_and_fitted()
        {
            var facade = await ManagedFacade.New();
            var cmd = new CreateConstructionCommand(facade, new SlotBehavior(), false);
            await cmd.Run();
            await facade.Settle();
            // Both the construction's view model and the actual slot's view model are expected to
            // show the round icons, and the namer must give a non-empty name for the current slot
            // type.
            Assert.Equal("RoundSlotFeatureIcon", ((GeometryConstructionToyViewModel)facade.WaitForToyToBeWrapped(cmd.NewToy)).IconResource);
            var slot = (SlotToyViewModel)facade.WaitForToyToBeWrapped(cmd.NewToy.GetActual());
            Assert.Equal("RoundSlotIcon", slot.IconResource);
            Assert.NotEmpty(slot.SlotType.NamerFunc(slot.SlotType.CurrentSelection));
        }

        [Fact]
        public async Task A_settings_group_drilled_again_while_empty_stays_the_default_after_the_inner_drill()
        {
            var facade = await ManagedFacade.New();
            var cmd = new CreateConstructionCommand(facade, new PlaneBehavior(), false);
            await cmd.Run();
            var vm = (GeometryConstructionToyViewModel)facade.WaitForToyToBeWrapped(cmd.NewToy);
            // The map is given PropertyInfo objects and their attributes read off the view model's
            // type, rather than being built by a view.
            var settings = typeof(GeometryConstructionToyViewModel).GetProperty(nameof(vm.GeometrySettings));
            var callout = typeof(GeometryConstructionToyViewModel).GetProperty(nameof(vm.CreateCallout));
            var map = new ContainerMap();
            map.AddContainer(vm, settings, (ContainerAttribute)settings.GetCustomAttributes(typeof(ContainerAttribute), false).Single());

            // The feature's settings are drilled into, and a settings view model inside them drills its own settings group.
            map.SetCurrentDefaultContainerWithGroup(Group.Geomfit_Settings);
            // The second call with the same group, with nothing added in between, stands for the
            // inner settings view model drilling its own settings group.
            map.SetCurrentDefaultContainerWithGroup(Group.Geomfit_Settings);
            // Only the inner drill is completed, so the outer settings group must stay the current
            // default container when the callout property is added.
            map.CurrentDefaultContainerComplete();
            map.AddProperty(vm, callout, (PropertyAttribute)callout.GetCustomAttributes(typeof(PropertyAttribute), true).Single(), null);
            // The callout is expected in the single root container's properties, with no root
            // container left without a group.
            Assert.Null(map.RootContainerWithNoGroup);
            Assert.Single(map.Roots.Single().Properties);
        }

        [Fact]
        public async Task A_taken_next_feature_name_without_a_number_gets_one()
        {
            var facade = await ManagedFacade.New();
            var bld = facade.Building;
            bld.AddPoint(bld.Root, "Datum", new NVector(0, 0, 0));
            // "Datum" is already taken by the point just added, so the next unique name is
            // expected to be "Datum1".
            var manager = new MeasurementManager(facade) { NextFeatureName = "Datum" };
            // Running the call on the thread pool with a 10-second Wait turns a naming loop that
            // never ends into a failed assertion instead of a hung test.
            var next = Task.Run(() => manager.GetNextUniqueFeatureName());
            Assert.True(next.Wait(10000), "Naming the next feature did not finish");
            Assert.Equal("Datum1", next.Result);
        }
    }
}
