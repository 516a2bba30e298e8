/*
 * Builds facades the way the program's start and FacadeManager do, and checks that a saved project
 * opens back and that the binary segment readers refuse a foreign type. ManagedFacade.New
 * registers the core services, the null-object window services and the math and fitting providers
 * once under a lock, then asks the facade manager for a new facade and returns the one the
 * container now resolves as IFacade. Its extension methods let tests settle the change queue, list
 * toy names, save with a mocked graphics pane, and undo or redo the last command. In the save test
 * the file passes from one facade to a fresh one made by FacadelessRunner, then to the one the
 * open action leaves in the container.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using DryIoc;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Fitting.Geometry.PrizMetrik;
using GARSALIA.Optimization;
using GARSALIA.Optimization.ExtremeOptimizationMathProvider;
using GARSALIA.WorkSpace;
using Moq;
using Prism.Events;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Injection;
using UI.Data.Data;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Interfaces.Managers;
using UI.Settings.Base;
using Xunit;

namespace BusinessLogic.Tests
{
    /// <summary>
    /// A facade as FacadeManager makes it, with the services the start registers; the window-side
    /// services (workspace panes, dialogs, assembly resolver, workspace link) are null objects.
    /// </summary>
    internal static class ManagedFacade
    {
        /// <summary>
        /// Guards the check-then-register steps so two tests starting together cannot both
        /// register; the await of NewFacade stays outside the lock because C# allows no await
        /// inside a lock.
        /// </summary>
        private static readonly object gate = new object();

        /// <param name="register">More services a group of tests needs, registered once with the others.</param>
        public static async Task<UI.BusinessLogic.Facade.Facade> New(Action<IContainer> register = null)
        {
            lock (gate)
            {
                // A null IoC.Current means the container has not been started yet;
                // FacadeCommandTests makes the same check, so whichever test runs first registers
                // these services and the other skips them.
                if (IoC.Current == null)
                {
                    DryCannoli.Start();
                    DryCannoli.DryContainer.RegisterInstance<IEventAggregator>(new EventAggregator());
                    DryCannoli.DryContainer.RegisterInstance<IAppProjectNotify>(new AppProjectNotifier());
                    DryCannoli.DryContainer.RegisterInstance<IDispatcher>(new ContextDispatcher());
                }
                var c = DryCannoli.DryContainer;
                // The IFacadeManager registration serves as the marker that the mocks and
                // providers below are already in place, so later calls skip this block.
                if (!c.IsRegistered(typeof(IFacadeManager)))
                {
                    c.Register<IFacadeManager, FacadeManager>(Reuse.Singleton);
                    c.RegisterInstance(new Mock<IWorkspaceManager>().Object);
                    c.RegisterInstance(new Mock<IGarsaliaDialogService>().Object);
                    c.RegisterInstance(new Mock<IAssemblyResolver>().Object);
                    c.RegisterInstance(new Mock<IWorkSpaceConnect>().Object);
                    // The optimization and geometric-fitting providers are process-wide statics,
                    // so they are set once, together with the registrations.
                    GarsaliaOptimizationMathProviderFactoryInstance.Instance = new MathProviderFactoryExtremeOptimization();
                    GeomFitProviderInstance.geomFitProvider = GeomFitProviderFactoryPrizMetrik.GetInstance();
                }
                // The callback runs on every call, not only the first, so it must check
                // IsRegistered itself, as InstrumentStart's callback does.
                register?.Invoke(c);
            }
            // NewFacade leaves the new facade in the container; the cast returns the concrete type
            // that the tests construct commands with.
            await IoC.GetInstance<IFacadeManager>().NewFacade();
            return (UI.BusinessLogic.Facade.Facade)IoC.GetInstance<IFacade>();
        }

        public static async Task Settle(this IFacade facade)
        {
            // The first wait drains queued changes, and the dirt sweep then recomputes what they
            // touched; the second wait covers any changes the sweep itself queues.
            await facade.WaitForBuildingChangeQueueToCatchUp();
            await facade.DemandDirtSweep();
            await facade.WaitForBuildingChangeQueueToCatchUp();
        }

        /// <summary>Names of every toy in the facade's building.</summary>
        public static string[] Names(this IFacade facade)
            => facade.Building.GenerateSerialNumberDictionaryForAllToys().Values.Select(t => t.Name).ToArray();

        /// <summary>Saves the project whole; the graphics pane the window opens gives the camera the project keeps.</summary>
        public static async Task Save(this IFacade facade, string path)
        {
            var graphics = new Mock<IMainGraphicsViewModel>();
            // Moq builds the intermediate mocks along the chained property path, so only the
            // camera-state call at its end needs a result.
            graphics.Setup(g => g.GraphicsPaneViewModel.GraphicsPane.GetCameraState()).Returns(new CameraState());
            facade.MainGraphicsViewModel = graphics.Object;
            var save = new SaveProjectFileCommand(facade, path, false);
            await save.Run();
            // HasFlag is used because SaveState is tested as a set of flags, so the success bit
            // may be set together with others.
            Assert.True(save.SaveState.HasFlag(SaveState.Success));
        }

        public static Task Undo(this IFacade facade) => facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();

        public static Task Redo(this IFacade facade) => facade.CommandRunner.Redoer.RedoLast.ExecuteAsync();
    }

    [Collection("Managed facade")]
    public class FileJobsTests
    {
        [Fact]
        public async Task SavedProjectOpensBackWithItsFeature()
        {
            var facade = await ManagedFacade.New();
            var create = new CreateConstructionCommand(facade, new PointBehavior(), false, useCustomName: "Saved point");
            await create.Run();
            await facade.Settle();
            // A GUID in the temp file name keeps test runs from colliding on the same file.
            var path = Path.Combine(Path.GetTempPath(), "filejobs-" + System.Guid.NewGuid() + ".sai");

            await facade.Save(path);

            // RunNewFile leaves a different facade in the container; it must not already hold the
            // point, so the later Contains check proves the point came from the file.
            await FacadelessRunner.RunNewFile();
            var fresh = IoC.GetInstance<IFacade>();
            Assert.NotSame(facade, fresh);
            Assert.DoesNotContain("Saved point", fresh.Names());

            await new OpenFileUserAction(fresh, path).ExecuteAsync();
            var opened = IoC.GetInstance<IFacade>();
            // The open action leaves yet another facade in the container, and that one is expected
            // to carry the saved file's path.
            Assert.Equal(path, opened.FilePath);
            Assert.Contains("Saved point", opened.Names());
            File.Delete(path);
        }

        [Fact]
        public async Task SavedProjectOpensAndItsSegmentReadersRefuseAForeignType()
        {
            var facade = await ManagedFacade.New();
            var path = Path.Combine(Path.GetTempPath(), "filejobs-" + System.Guid.NewGuid() + ".sai");
            await facade.Save(path);

            // The facade segment reads back whole; it is not rebuilt around the building.
            Assert.Equal(LoadFileDescription.NoError, (await FacadelessRunner.RunOpenFile(path, false)).Result);
            File.Delete(path);

            // A type the program never saves is not built from any segment of a project file (facade,
            // building, other) or from a layout template.
            foreach (var reader in new BinarySerializer[] { new BinarySerializerFacade(), new BinarySerializerMetrology(), new BinarySerializer() })
            {
                using (var foreign = new MemoryStream())
                {
                    new BinaryFormatter().Serialize(foreign, new Version(1, 2));
                    // The stream is rewound to 0 so the reader starts at the head of the
                    // serialized Version; asking for object still has to throw
                    // SerializationException.
                    foreign.Position = 0;
                    Assert.Throws<SerializationException>(() => reader.Deserialize<object>(foreign));
                }
            }
        }
    }
}
