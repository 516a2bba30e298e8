/*
 * These tests cover editing commands on a facade: clipboard, move, group and ungroup, visibility,
 * delete, selection-bound actions, dimension tolerances and instrument scale. Each test builds a
 * fresh facade and adds toys or checks to its building. It then runs commands directly or through
 * CommandRunner and checks the building, usually before and after Undo or Redo. The managed-facade
 * tests share one collection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Commands.Base;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using Xunit;

namespace BusinessLogic.Tests
{
    [Collection("Managed facade")]
    public class EditJobsTests
    {
        [Fact]
        public async Task ClipboardCopyMoveGroupVisibilityDeleteAndSelection()
        {
            var facade = await ManagedFacade.New();
            var bld = facade.Building;
            var a = bld.AddPoint(bld.Root, "A", new NVector(1, 0, 0));
            var b = bld.AddPoint(bld.Root, "B", new NVector(2, 0, 0));
            var c = bld.AddPoint(bld.Root, "C", new NVector(3, 0, 0));
            bld.AddConstruction(bld.Root, "F", new GARSALIA.Data.Metrology.PointBehavior());
            // A group made with no items gives an empty node under the root, used below as the
            // paste and move target.
            var group = new CreateGroupCommand(facade, bld.Root);
            await group.Run();
            var node = group.NewToy;
            await facade.Settle();

            // Can-execute of a selection-bound action follows the selection.
            var recompute = facade.UserActions.OnThingChangeSelectedToysAndSweepUserAction;
            var raised = new TaskCompletionSource<bool>();
            recompute.CanExecuteChanged += (s, e) => raised.TrySetResult(true);
            Assert.False(recompute.CanExecute(null));
            await facade.UserActions.SelectAllUserAction.ExecuteAsync();
            Assert.Contains(a, facade.SelectionManager.SelectedCubbies);
            // WhenAny with a 5 second delay bounds the wait, and Same checks that the
            // CanExecuteChanged signal won rather than the timeout.
            Assert.Same(raised.Task, await Task.WhenAny(raised.Task, Task.Delay(5000)));
            Assert.True(recompute.CanExecute(null));
            await facade.UserActions.DeselectAllUserAction.ExecuteAsync();
            Assert.Empty(facade.SelectionManager.SelectedCubbies);

            await new CopyToClipboardCommand(facade, new List<Cubby> { a }).Run();
            // Pasting adds a copy under the node, while the original stays the root's first point
            // toy.
            await new PasteFromClipboardCommand(facade, node).Run();
            Assert.Single(node.GetSpecificChildToysAndDrillContainers<GARSALIA.Data.Metrology.PointToy>());
            Assert.Same(a.GetToy(), bld.Root.GetToy().GetSpecificChildToysAndDrillContainers<GARSALIA.Data.Metrology.PointToy>().First());
            // Undoing the paste leaves the node with no point toys.
            await facade.Undo();
            Assert.Empty(node.GetSpecificChildToysAndDrillContainers<GARSALIA.Data.Metrology.PointToy>());

            await new MoveCommand(facade, new[] { b }, node).Run();
            Assert.Same(node, b.GetToy().GetParent().GetToy());
            await facade.Undo();
            Assert.Same(bld.Root.GetToy(), b.GetToy().GetParent().GetToy());
            // Redo moves B under the node again.
            await facade.Redo();
            Assert.Same(node, b.GetToy().GetParent().GetToy());

            // Grouping A and C together moves them under the new group.
            var around = new CreateGroupCommand(facade, bld.Root, new List<Cubby> { a, c });
            await around.Run();
            Assert.Same(around.NewToy, c.GetToy().GetParent().GetToy());
            // The group's new cubby is what Ungroup takes, and C returns to the root.
            await new UngroupCommand(facade, new List<Cubby> { around.FirstNewCubbyCreated }).Run();
            Assert.Same(bld.Root.GetToy(), c.GetToy().GetParent().GetToy());

            // The view model is fetched once and must follow the toy's visibility both ways.
            var vm = facade.ViewModelForToy(a.GetToy());
            await new SetVisibilityCommand(facade, new[] { a.GetToy() }, VisibilityState.Hidden).Run();
            Assert.Equal(VisibilityState.Hidden, vm.VisibilityState);
            await facade.Undo();
            Assert.Equal(VisibilityState.Visible, vm.VisibilityState);

            await new DeleteCommand(facade, new[] { c }).Run();
            Assert.DoesNotContain("C", facade.Names());
            // Undoing the delete brings C back among the facade's names.
            await facade.Undo();
            Assert.Contains("C", facade.Names());
        }

        [Fact]
        public async Task UngroupingPutsTheChildrenWhereTheGroupStood()
        {
            var facade = await ManagedFacade.New();
            var bld = facade.Building;
            var a = bld.AddPoint(bld.Root, "A", new NVector(1, 0, 0));
            bld.AddPoint(bld.Root, "B", new NVector(2, 0, 0));
            bld.AddPoint(bld.Root, "C", new NVector(3, 0, 0));
            await facade.Settle();
            // Only one-letter names are kept, so the list shows just the order of A, B and C among
            // the root's children.
            string[] Order() => bld.Root.GetToy().Children.OfType<Cubby>().Select(c => c.GetToy().Name).Where(n => n.Length == 1).ToArray();

            // As the group action does it: the group takes the first grouped item's place.
            var group = new CreateGroupCommand(facade, bld.Root, new List<Cubby> { a }, a.IndexInParent());
            await group.Run();
            await new UngroupCommand(facade, new List<Cubby> { group.FirstNewCubbyCreated }).Run();
            Assert.Equal(new[] { "A", "B", "C" }, Order());
        }

        /// <summary>
        /// Minus 3 entered for the diameters of two circles, nominal 2 and nominal 50: only the small one's minus
        /// is held to its nominal, and Undo gives both their tolerances back.
        /// </summary>
        [Fact]
        public async Task MinusHeldToASmallDiameterIsNotGivenToALargeOne()
        {
            var facade = await StartForJobs.NewFacade();
            var bld = facade.Building;
            var checks = new List<GDTCheckDimensionToy>();
            foreach (var nominal in new[] { 2.0, 50.0 })
            {
                // The circles are named C2 and C50, and each gets a diameter check with plus 0.1
                // and minus 0.1.
                var circle = (GeometryConstruction)bld.AddConstruction(bld.Root, "C" + nominal, new CircleBehavior()).GetToy();
                var check = new GDTCheckDiameterToy { Tolerance = new GDTDimensionTolPlusMinus { Nominal = nominal, Plus = 0.1, Minus = -0.1 } };
                await facade.CommandRunner.Run(new AddGDTCheckCommand(facade, check, circle));
                checks.Add(check);
            }
            await facade.Settle();

            // The new tolerance sets no nominal and is applied to both checks at once.
            await facade.CommandRunner.Run(new SetDimensionChecksToleranceCommand(facade, checks, new GDTDimensionTolPlusMinus { Plus = 0.1, Minus = -3 }));
            // For nominal 2, a minus of 3 would go below zero, so it is held to -2. For nominal
            // 50, the minus of -3 stays.
            Assert.Equal(new[] { -2.0, -3.0 }, checks.Select(c => ((GDTDimensionTolPlusMinus)c.Tolerance).Minus));

            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            // Undo keeps each nominal and gives back minus -0.1 on both checks.
            Assert.Equal(new[] { 2.0, 50.0 }, checks.Select(c => ((GDTDimensionTolPlusMinus)c.Tolerance).Nominal));
            Assert.All(checks, c => Assert.Equal(-0.1, ((GDTDimensionTolPlusMinus)c.Tolerance).Minus));
        }

        [Fact]
        public async Task GlassTenDegreesAboveTheReferenceScalesByGlassExpansion()
        {
            var facade = await InstrumentStart.NewFacade();
            // A fake tracker instrument is added, and its view model carries the scale calculator
            // settings.
            var add = new AddInstrumentCommand(facade, "Fake_Tracker");
            await add.Run();
            var vm = (InstrumentToyViewModel)facade.WaitForToyToBeWrapped(add.NewToy);
            // Glass at 78 against a reference of 68 is a rise of 10 degrees.
            vm.CalculatorSetting = new ScaleCalculatorSetting { CTEMaterial = Materials.Glass, ReferenceTemperature = 68, ActualTemperature = 78 };

            // Glass grows 1.8 (borosilicate) to 5 (plate) millionths per degree Fahrenheit.
            var scale = new ScaleCTEViewModel(facade, vm).ScaleFactorDisplay.DisplayValue.Value.Value;
            // Over 10 degrees, growth runs from 10 × 1.8e-6 = 0.000018 to 10 × 5e-6 = 0.00005. The
            // factor falls below 1 by that much, which lies inside the range.
            Assert.InRange(1 - scale, 0.00001, 0.00006);
        }
    }
}
