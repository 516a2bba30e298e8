/*
 * Runs comparison, drift-check, watch-window, dimension and cross-section commands against a
 * managed facade, and drives the linear-dimension prompt the way the window does. The prompt tests
 * replace the cursor and keyboard services in the container and give the facade mocked graphics,
 * tools and property-panel view models before any prompt starts. After each prompt step they await
 * WaitForPromptQueueToCatchUp so that picks and cancels are seen in order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DryIoc;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using Moq;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.Data.Data;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Managers;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using Xunit;

namespace BusinessLogic.Tests
{
    [Collection("Managed facade")]
    public class ComparisonJobsTests
    {
        [Fact]
        public async Task ComparisonsDriftChecksWatchWindowsDimensionsAndCrossSections()
        {
            var facade = await ManagedFacade.New();
            var bld = facade.Building;
            var inst = new Instrument();
            bld.AddInstrument(bld.Root, "Tracker", inst);
            var a = bld.AddPoint(bld.Root, "A", new NVector(0, 0, 0));
            // A at the origin and B at (3, 4, 0) are 5 apart, the length the dimensions must
            // report.
            var b = bld.AddPoint(bld.Root, "B", new NVector(3, 4, 0));

            var comparison = new AddComparisonCommand(facade);
            await comparison.Run();
            var compared = comparison.NewToy;
            Assert.NotNull(compared.GetInputBucket());
            // Undo detaches the new comparison from the building, and redo puts it back into the
            // same building.
            await facade.Undo();
            Assert.Null(compared.GetBuilding());
            await facade.Redo();
            Assert.Same(bld, compared.GetBuilding());

            var drift = new AddDriftCheckCommand(facade, inst);
            await drift.Run();
            Assert.NotNull(drift.NewToy.GetTouchstoneBucket());

            var watch = new AddWatchWindowToyCommand(new List<IProjectionTarget> { (IProjectionTarget)b.GetToy() }, facade);
            await watch.Run();
            // The cubby the command created holds the window, and its reference bucket must
            // contain B's point toy.
            var window = (WatchWindowToy)watch.FirstNewCubbyCreated.GetToy();
            Assert.Contains(b.GetToy(), window.GetReferenceBucket().GetSpecificChildToysAndDrillContainers<PointToy>());

            var length = new CreateConstructionCommand(facade, new DimensionBehaviorLength(), false, inputCubbies: new List<Cubby> { a, b });
            await length.Run();
            // Settle lets the dimension compute before its actual line is read; the 3-4-5 triangle
            // gives length 5, checked to nine places.
            await facade.Settle();
            Assert.Equal(5.0, ((LineToy)length.NewToy.GetActual()).LineGeom.Length, 9);

            var pattern = new AddCircularPatternDimensionToyCommand(facade);
            await pattern.Run();
            Assert.NotNull(pattern.NewToy);

            var section = new CreateCrossSectionCommand(facade);
            await section.Run();
            var cut = section.NewToy;
            Assert.Same(bld, cut.GetBuilding());
            await facade.Undo();
            // Undoing the cross-section detaches it, so it has no building.
            Assert.Null(cut.GetBuilding());
        }

        [Fact]
        public async Task LinearDimensionPromptEndsWithItsDimensionTellsUndoRedoAndOneUndoRemovesIt()
        {
            var facade = await ManagedFacade.New(c =>
            {
                // Replace is used because these services are already registered in the container.
                c.RegisterInstance(new Mock<ICursorManager>().Object, IfAlreadyRegistered.Replace);
                c.RegisterInstance(new Mock<IKeyboardHelper>().Object, IfAlreadyRegistered.Replace);
            });
            // What the window gives a pick prompt: the 3D pane, the toolbox and the property panel.
            var graphics = new Mock<IMainGraphicsViewModel> { DefaultValue = DefaultValue.Mock };
            // DefaultValue.Mock returns mocks for members left unset, but the pane's event manager
            // is set to a real one keyed on Dispose.
            graphics.Setup(g => g.GraphicsPaneViewModel.EventManager).Returns(new EventManagerWithParameter<GraphicsPaneEvent>(GraphicsPaneEvent.Dispose));
            facade.MainGraphicsViewModel = graphics.Object;
            facade.ToolsViewModel = new Mock<IToolsViewModel>().Object;
            facade.PropertyPanelViewModel = new Mock<IPropertyMap>().Object;
            var bld = facade.Building;
            var a = bld.AddPoint(bld.Root, "A", new NVector(0, 0, 0));
            var b = bld.AddPoint(bld.Root, "B", new NVector(3, 4, 0));

            // The undoer and redoer re-read AllowUndoRedo when the facade raises it.
            var heard = new List<bool>();
            // Each raise records the value read at that moment.
            facade.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(facade.AllowUndoRedo)) heard.Add(facade.AllowUndoRedo); };
            await facade.UserActions.AddLinearDimensionUserAction.ExecuteAsync();
            foreach (var end in new[] { a, b })
            {
                await facade.PromptingManager.WaitForPromptQueueToCatchUp();
                // Each end is picked, A then B, as a graphics-pane selection of its wrapped view
                // model once the queue is idle.
                facade.PromptingManager.SelectionChanged(new List<object> { facade.WaitForToyToBeWrapped(end.GetToy()) }, SelectionSource.GraphicsPane);
            }
            // Ending on the next dimension's first pick drops that one and wraps the prompt in one command.
            facade.PromptingManager.RequestPromptStepEnd();
            await facade.PromptingManager.WaitForPromptQueueToCatchUp();
            await facade.Settle();
            // Single requires exactly one construction under the root, so the dropped second
            // dimension must leave nothing behind.
            var dimension = bld.Root.GetToy().GetSpecificChildToysAndDrillContainers<Construction>().Single();
            Assert.Equal(5.0, ((LineToy)dimension.GetActual()).LineGeom.Length, 9);
            // Distinct keeps the order of first appearance: undo and redo are switched off first
            // and on again afterwards.
            Assert.Equal(new[] { false, true }, heard.Distinct());

            // The prompt hands its runner back to the facade's in its async-void dispose, after the queue has caught up.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => facade.CommandRunner.Undoer.CanUndo, 10000));
            await facade.Undo();
            // A single undo removes the whole dimension.
            Assert.Empty(bld.Root.GetToy().GetSpecificChildToysAndDrillContainers<Construction>());
        }

        [Fact]
        public async Task APromptAfterACanceledOneStillChecksToysAddedWhileItRuns()
        {
            var facade = await ManagedFacade.New(c =>
            {
                c.RegisterInstance(new Mock<ICursorManager>().Object, IfAlreadyRegistered.Replace);
                c.RegisterInstance(new Mock<IKeyboardHelper>().Object, IfAlreadyRegistered.Replace);
            });
            var graphics = new Mock<IMainGraphicsViewModel> { DefaultValue = DefaultValue.Mock };
            graphics.Setup(g => g.GraphicsPaneViewModel.EventManager).Returns(new EventManagerWithParameter<GraphicsPaneEvent>(GraphicsPaneEvent.Dispose));
            facade.MainGraphicsViewModel = graphics.Object;
            facade.ToolsViewModel = new Mock<IToolsViewModel>().Object;
            facade.PropertyPanelViewModel = new Mock<IPropertyMap>().Object;
            var bld = facade.Building;

            await facade.UserActions.AddLinearDimensionUserAction.ExecuteAsync();
            await facade.PromptingManager.WaitForPromptQueueToCatchUp();
            await facade.PromptingManager.CancelPrompt();
            await facade.PromptingManager.WaitForPromptQueueToCatchUp();
            // The first prompt has fully ended before the second one starts.
            Assert.False(facade.PromptingManager.PromptingActive);

            await facade.UserActions.AddLinearDimensionUserAction.ExecuteAsync();
            await facade.PromptingManager.WaitForPromptQueueToCatchUp();
            Assert.True(facade.PromptingManager.PromptingActive);
            // The pick takes points and directions, so an instrument added while it runs is not offered.
            var tracker = bld.AddInstrument(bld.Root, "Tracker", new Instrument());
            // The instrument's view model is awaited and the queue caught up before its
            // selectability is read.
            var trackerVm = facade.WaitForToyToBeWrapped(tracker.GetToy());
            await facade.PromptingManager.WaitForPromptQueueToCatchUp();
            Assert.False(trackerVm.IsSelectable);

            await facade.PromptingManager.CancelPrompt();
            await facade.PromptingManager.WaitForPromptQueueToCatchUp();
        }
    }
}
