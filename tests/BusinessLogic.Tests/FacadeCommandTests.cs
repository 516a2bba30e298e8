using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DryIoc;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.GraphicsPanes;
using Prism.Events;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.Injection;
using UI.Interfaces;
using Xunit;

namespace BusinessLogic.Tests
{
    /// <summary>
    /// Classes whose tests switch unit-test mode (Globals.InUnitTest) off for a while. The switch is process-wide: it makes
    /// the undo funneler refuse an undo while another runs, so these classes run alone, not beside other test classes.
    /// </summary>
    [CollectionDefinition("Unit-test mode switched off", DisableParallelization = true)]
    public class UnitTestModeSwitchedOff { }

    [Collection("Unit-test mode switched off")]
    public class FacadeCommandTests
    {
        /// <summary>The services the start registers before it makes a facade (see UI.Shell).</summary>
        private static void StartServices()
        {
            if (IoC.Current != null)
            {
                return;
            }
            DryCannoli.Start();
            DryCannoli.DryContainer.RegisterInstance<IEventAggregator>(new EventAggregator());
            DryCannoli.DryContainer.RegisterInstance<IAppProjectNotify>(new AppProjectNotifier());
            DryCannoli.DryContainer.RegisterInstance<IDispatcher>(new ContextDispatcher());
        }

        [Fact]
        public async Task CommandRunThroughFacadeChangesModelAndUndoes()
        {
            StartServices();

            // Built as FacadeManager.NewFacade builds it.
            var facade = new UI.BusinessLogic.Facade.Facade(new MetrologyBuilding(), false);
            facade.SetRootCubby();
            facade.Initialize();
            await facade.WaitForBuildingChangeQueueToCatchUp();

            var toy = facade.Building.AddPoint(facade.Building.Root, "P1", new NVector(1, 2, 3)).GetToy();
            await facade.WaitForBuildingChangeQueueToCatchUp();
            var oldName = toy.Name;

            await facade.CommandRunner.Run(new RenameToyCommand(facade, toy, "Renamed by test", true, false));
            Assert.Equal("Renamed by test", toy.Name);
            Assert.True(facade.CommandRunner.Undoer.CanUndo);

            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            Assert.Equal(oldName, toy.Name);

            facade.Dispose();
        }

        [Fact]
        public async Task UndoOfAHistoryEntryAlreadyUndoneLeavesUndoWorking()
        {
            StartServices();

            var facade = new UI.BusinessLogic.Facade.Facade(new MetrologyBuilding(), false);
            facade.SetRootCubby();
            facade.Initialize();
            await facade.WaitForBuildingChangeQueueToCatchUp();

            var toy = facade.Building.AddPoint(facade.Building.Root, "P1", new NVector(1, 2, 3)).GetToy();
            await facade.WaitForBuildingChangeQueueToCatchUp();
            var oldName = toy.Name;
            var undoer = facade.CommandRunner.Undoer;
            await facade.CommandRunner.Run(new RenameToyCommand(facade, toy, "First", true, false));
            await facade.CommandRunner.Run(new RenameToyCommand(facade, toy, "Second", true, false));

            // Undo and redo are funnelled one at a time as in the program (unit-test mode lets every one through).
            Globals.InUnitTest = false;
            try
            {
                // The entry picked from the history was undone just before, so it is no longer on the stack.
                var second = undoer.Undos.First();
                await undoer.UndoLast.ExecuteAsync();
                await undoer.Undo.ExecuteAsync(second);

                Assert.Equal("First", toy.Name);
                Assert.True(undoer.CanUndo);
                await undoer.UndoLast.ExecuteAsync();
                Assert.Equal(oldName, toy.Name);
            }
            finally { Globals.InUnitTest = true; }

            facade.Dispose();
        }

        [Fact]
        public async Task ChangeIsRefreshedWhileAnotherFacadePausesItsChangeProcessor()
        {
            StartServices();

            var facade = new UI.BusinessLogic.Facade.Facade(new MetrologyBuilding(), false);
            facade.SetRootCubby();
            facade.Initialize();
            var other = new UI.BusinessLogic.Facade.Facade(new MetrologyBuilding(), false);
            other.SetRootCubby();
            other.Initialize();
            await facade.WaitForBuildingChangeQueueToCatchUp();

            var toy = facade.Building.AddPoint(facade.Building.Root, "P1", new NVector(1, 2, 3)).GetToy();
            await facade.WaitForBuildingChangeQueueToCatchUp();
            await facade.WaitForRefreshesToComplete();
            var refreshed = false;
            facade.ViewModelForToy(toy).PropertyChanged += (s, e) => refreshed |= e.PropertyName == "IsValid";

            // Pausing, as an import into the other facade does, switches a flag shared by every facade.
            other.PauseBuildingChangeProcessor();
            try
            {
                await facade.CommandRunner.Run(new RenameToyCommand(facade, toy, "Renamed by test", true, false));
                await facade.WaitForBuildingChangeQueueToCatchUp();
                await facade.WaitForRefreshesToComplete();
                Assert.True(refreshed);
            }
            finally { other.ResumeBuildingChangeProcessor(); }

            other.Dispose();
            facade.Dispose();
        }

        [Fact]
        public async Task FacesPickedOnAModelWhoseSelectionNamesNoCadToyAreNotDeleted()
        {
            StartServices();

            var facade = new UI.BusinessLogic.Facade.Facade(new MetrologyBuilding(), false);
            facade.SetRootCubby();
            facade.Initialize();
            await facade.WaitForBuildingChangeQueueToCatchUp();

            // The pick carries the face but no object that exposes its CAD toy.
            var model = new FaceDeletingModel();
            var pick = new SelectedObCADModelInfo { SubEntity = new CADModelEntityWrapper { Entity = new CADModelEntity(model, "face", CADModelEntity.EntityType.Face, null) } };
            await facade.CommandRunner.Run(new DeleteCadFacesCommand(facade, new[] { pick }));
            await facade.WaitForBuildingChangeQueueToCatchUp();
            Assert.Empty(model.Deleted);

            facade.Dispose();
        }

        /// <summary>A CAD model that records the faces deleted from it.</summary>
        private sealed class FaceDeletingModel : CADModel
        {
            public readonly List<string> Deleted = new List<string>();

            public override bool DeleteFacesFromModel(List<string> facesToDelete, CancellationTokenSource CancelToken)
            {
                Deleted.AddRange(facesToDelete);
                return true;
            }
        }
    }
}
