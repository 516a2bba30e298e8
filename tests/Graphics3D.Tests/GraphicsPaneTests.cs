/*
 * Tests on 3D graphics panes, run against a real Facade over a new MetrologyBuilding and a
 * recording mock graphics provider. StartServices registers container services once per process;
 * NewFacade builds, initializes and settles a facade; AddPane attaches a pane with the factory's
 * translator set. RecordingProvider hands out mock entities that keep whatever the translators
 * set, Drawn finds the entity whose UserData is a view model, and WaitFor polls the pane's queue.
 * The tests check drawn points, colours per pane role, the printing background, view commands
 * reaching the provider, click handling when selection fails, and the object filter.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DryIoc;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using Moq;
using Prism.Events;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Graphics3D.GraphicsTranslators;
using UI.Graphics3D.GraphicsTranslatorSets;
using UI.Graphics3D.ViewModels;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using Xunit;
using Facade = UI.BusinessLogic.Facade.Facade;

namespace Graphics3D.Tests
{
    public class GraphicsPaneTests
    {
        /// <summary>The services the start registers before it makes a facade (see UI.Shell).</summary>
        private static void StartServices()
        {
            // A non-null IoC.Current means an earlier test in this process already started the
            // container, so the registrations are skipped rather than repeated.
            if (IoC.Current != null)
            {
                return;
            }
            // The container is started before any instance is registered into it.
            DryCannoli.Start();
            DryCannoli.DryContainer.RegisterInstance<IEventAggregator>(new EventAggregator());
            DryCannoli.DryContainer.RegisterInstance<IAppProjectNotify>(new AppProjectNotifier());
            DryCannoli.DryContainer.RegisterInstance<IDispatcher>(new ContextDispatcher());
            // The printing background differs from the screen one, as in the program's themes.
            var theme = new Mock<IColorThemeManager>();
            // Only the printing background is configured; the theme manager's other members return
            // mock defaults.
            theme.Setup(t => t.Graphics3DBackgroundColorForPrinting).Returns(System.Drawing.Color.White);
            DryCannoli.DryContainer.RegisterInstance<IColorThemeManager>(theme.Object);
        }

        private static async Task<Facade> NewFacade()
        {
            StartServices();
            var facade = new Facade(new MetrologyBuilding(), false);
            // The root cubby is set before Initialize, and the wait then lets changes made during
            // initialization finish before the test uses the facade.
            facade.SetRootCubby();
            facade.Initialize();
            await facade.WaitForBuildingChangeQueueToCatchUp();
            return facade;
        }

        /// <summary>As the pane view does it: the pane is added with the factory's translator set, then handed to the view model.</summary>
        private static IGraphicsPane AddPane(Facade facade, GraphicsPaneViewModel paneVm, IGraphicsProviderFactory factory)
        {
            // The pane gets the building's units and the given factory, so its provider is
            // whatever that factory returns.
            var pane = facade.GraphicsPaneMgr.AddPane(paneVm.FilteredPane, GraphicsTranslatorSetFactory.GetTranslatorSet(facade, paneVm),
                new object(), paneVm, false, facade.Building.Converter.BuildingUnits, factory);
            paneVm.SetPane(pane);
            return pane;
        }

        /// <summary>A provider that records its calls; the entities it adds keep what the translators set.</summary>
        private static (Mock<IGraphicsProvider> provider, IGraphicsProviderFactory factory, System.Collections.Generic.List<IGraphicsEntity> drawn) RecordingProvider()
        {
            var drawn = new System.Collections.Generic.List<IGraphicsEntity>();
            // Each call creates a new mock entity with property tracking on, so values the
            // translators set, such as Visible, Frame, DisplayColor and UserData, can be read
            // back.
            T Add<T>() where T : class, IGraphicsEntity
            {
                var entity = new Mock<T>();
                entity.SetupAllProperties();
                // Add and Drawn lock the same list, because entities are added through the pane's
                // queue while the test polls from its own thread.
                lock (drawn)
                {
                    drawn.Add(entity.Object);
                }
                return entity.Object;
            }
            var provider = new Mock<IGraphicsProvider>();
            // Each call returns a new CameraState instead of null.
            provider.Setup(p => p.GetCameraState()).Returns(() => new CameraState());
            provider.Setup(p => p.AddPoint()).Returns(() => Add<IGraphicsPoint>());
            provider.Setup(p => p.AddPolyLine()).Returns(() => Add<IGraphicsPolyLine>());
            var factory = new Mock<IGraphicsProviderFactory>();
            // The factory returns this one provider for any arguments, so everything a pane made
            // with it draws is recorded here.
            factory.Setup(f => f.GetNewInstance(It.IsAny<object>(), It.IsAny<IGraphicsContainer>(), It.IsAny<object>())).Returns(provider.Object);
            return (provider, factory.Object, drawn);
        }

        private static T Drawn<T>(System.Collections.Generic.List<IGraphicsEntity> drawn, object vm) where T : IGraphicsEntity
        {
            lock (drawn)
            {
                // Matches by UserData equal to the view model and returns null when nothing is
                // drawn for it yet.
                return drawn.OfType<T>().FirstOrDefault(e => e.UserData == vm);
            }
        }

        private static void WaitFor(IGraphicsPane pane, Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            // Polls for up to ten seconds, letting the pane's queue catch up and then sleeping 20
            // ms each round; on timeout it returns quietly and the assertions that follow report
            // the failure.
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(10))
            {
                pane.WaitForQueueToCatchUp();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public async Task PointAddedToTheModelIsDrawnInTheMainPane()
        {
            var facade = await NewFacade();
            var main = new MainGraphicsViewModel(facade);
            // The main view model is set on the facade before its pane is added.
            facade.MainGraphicsViewModel = main;
            var (_, factory, drawn) = RecordingProvider();
            var pane = AddPane(facade, main.GraphicsPaneViewModel, factory);

            var toy = facade.Building.AddPoint(facade.Building.Root, "P1", new NVector(1, 2, 3)).GetToy();
            await facade.WaitForBuildingChangeQueueToCatchUp();
            var vm = facade.ViewModelForToy(toy);
            // The point is looked up by its view model, which the translators store as the
            // entity's UserData.
            WaitFor(pane, () => Drawn<IGraphicsPoint>(drawn, vm) != null);

            var point = Drawn<IGraphicsPoint>(drawn, vm);
            Assert.NotNull(point);
            Assert.True(point.Visible);
            // The frame's Y translation is 2, taken from the point's coordinates (1, 2, 3).
            Assert.Equal(2, point.Frame.GetTranslation().y, 9);
            facade.Dispose();
        }

        [Fact]
        public async Task CrossSectionCurvesTakeTheForegroundColourOfThePaneRole()
        {
            var facade = await NewFacade();
            // A valid cut with one two-point curve, so exactly one polyline is expected and its
            // point count is 2.
            var cut = new CrossSectionCutToy { Valid = true, PlaneModelIntersectResults = new PlaneModelIntersectBundle() };
            cut.PlaneModelIntersectResults.Curves.Add(new PlaneModelIntersectBundle.Curve { Points = new[] { new NVector(0, 0, 0), new NVector(1, 0, 0) } });
            var cutVm = new CrossSectionCutToyViewModel(cut, facade);

            // Each call creates its own pane with a fresh recording provider, so the two roles'
            // polylines are never mixed.
            IGraphicsPolyLine CurveIn(GraphicViewRole role)
            {
                var paneVm = new GraphicsPaneViewModel(facade, true, role, CrossSectionCutToyViewModel.DefaultCrossSectionGraphicSettings());
                var (_, factory, drawn) = RecordingProvider();
                var pane = AddPane(facade, paneVm, factory);
                // The filter is limited to the cut's view model before the update is requested for
                // it.
                pane.SetObjectFilter(new object[] { cutVm });
                pane.UpdateGraphicsForObjects(new object[] { cutVm });
                WaitFor(pane, () => Drawn<IGraphicsPolyLine>(drawn, cutVm) != null);
                return Drawn<IGraphicsPolyLine>(drawn, cutVm);
            }

            var onScreen = CurveIn(GraphicViewRole.CrossSection);
            // the role CrossSectionViewModel gives its report mode's pane
            var inReport = CurveIn(GraphicViewRole.ReportCrossSection);

            Assert.Equal(2, onScreen.Points.Count);
            Assert.Equal(GraphicsTranslatorSetBase.PrimaryForegroundColor, onScreen.DisplayColor);
            Assert.Equal(GraphicsTranslatorSetBase.ReportingForegroundColor, inReport.DisplayColor);
            Assert.NotEqual(onScreen.DisplayColor, inReport.DisplayColor);
            facade.Dispose();
        }

        [Fact]
        public async Task ViewsInsideADrawingTakeThePrintingBackground()
        {
            var facade = await NewFacade();
            // This is the White colour from the theme mock registered in StartServices.
            var printing = IoC.GetInstance<IColorThemeManager>().Graphics3DBackgroundColorForPrinting;

            // the roles DrawingItemViewFactory gives a drawing's graphical and cross-section views
            foreach (var role in new[] { GraphicViewRole.ViewableDrawing, GraphicViewRole.EditableCrossSection })
            {
                var (provider, factory, _) = RecordingProvider();
                var pane = AddPane(facade, new GraphicsPaneViewModel(facade, true, role, CrossSectionCutToyViewModel.DefaultCrossSectionGraphicSettings()), factory);
                pane.WaitForQueueToCatchUp();
                // Passes if the background was set to the printing colour at any point while the
                // pane was set up.
                provider.VerifySet(p => p.BackgroundColor = printing);
            }
            facade.Dispose();
        }

        [Fact]
        public async Task ViewCommandsOfThePaneReachTheProvider()
        {
            var facade = await NewFacade();
            var main = new MainGraphicsViewModel(facade);
            facade.MainGraphicsViewModel = main;
            var (provider, factory, _) = RecordingProvider();
            var fitted = new CameraState();
            // FitAll is expected to pass exactly this CameraState instance on to SetCameraState.
            provider.Setup(p => p.GetAutoscaledCamera(It.IsAny<NUnitVector>(), It.IsAny<NUnitVector>(), It.IsAny<System.Collections.Generic.IEnumerable<IGraphicsEntity>>(),
                It.IsAny<System.Collections.Generic.IEnumerable<GARSALIA.Geometry.Sphere>>(), It.IsAny<double?>())).Returns(fitted);
            var pane = AddPane(facade, main.GraphicsPaneViewModel, factory);
            facade.Building.AddPoint(facade.Building.Root, "P1", new NVector(1, 2, 3));
            await facade.WaitForBuildingChangeQueueToCatchUp();
            // True if any recorded provider call with this method name has a first argument equal
            // to the given value.
            bool Called(string name, object firstArg) => provider.Invocations.Any(i => i.Method.Name == name && Equals(i.Arguments[0], firstArg));

            var paneVm = main.GraphicsPaneViewModel;
            paneVm.SetPresetView.Execute(PresetView.Top);
            // Chooses the projection that is not current, so the command is a real change.
            var projection = paneVm.ProjectionMode == Projection.Ortho ? Projection.Perspective : Projection.Ortho;
            paneVm.SetProjectionMode.Execute(projection);
            paneVm.FitAll.Execute(null);
            WaitFor(pane, () => Called("SetPresetView", PresetView.Top) && Called("SetProjection", projection) && Called("SetCameraState", fitted));

            Assert.True(Called("SetPresetView", PresetView.Top));
            Assert.True(Called("SetProjection", projection));
            Assert.True(Called("SetCameraState", fitted));
            facade.Dispose();
        }

        [Fact]
        public void AClickWhoseSelectionFailsDoesNotThrowOutOfTheHandler()
        {
            // not async: xunit fails a synchronous test when an async void it started throws
            var paneVm = new GraphicsPaneViewModel(NewFacade().Result, false, GraphicViewRole.MetrologyGraphicsView, CrossSectionCutToyViewModel.DefaultCrossSectionGraphicSettings());
            // DefaultValue.Mock makes SelectionManager a mock as well, so Mock.Get can configure
            // it.
            var facade = new Mock<IFacade> { DefaultValue = DefaultValue.Mock };
            // DeselectAll returns a faulted task, so the handler meets the failure when it awaits
            // it.
            Mock.Get(facade.Object.SelectionManager).Setup(m => m.DeselectAll(It.IsAny<SelectionSource>())).Returns(Task.FromException(new InvalidOperationException("deselect failed")));
            paneVm.Facade = facade.Object;

            // a left-click on empty space deselects all; the handler is async void, so xunit fails the test if it throws
            paneVm.OnGraphicsPaneObjectMouseSelect(new SelectedObInfo(), GraphicalSelectionMethod.LeftClick, null);

            // Shows that the handler reached DeselectAll with the HoopsUserAction source before
            // its failure was absorbed.
            Mock.Get(facade.Object.SelectionManager).Verify(m => m.DeselectAll(SelectionSource.HoopsUserAction));
        }

        [Fact]
        public async Task EveryObjectTakenOffTheFilterLeavesIt()
        {
            var facade = await NewFacade();
            var paneVm = new GraphicsPaneViewModel(facade, true, GraphicViewRole.CrossSection, CrossSectionCutToyViewModel.DefaultCrossSectionGraphicSettings());
            var (_, factory, _) = RecordingProvider();
            var pane = AddPane(facade, paneVm, factory);
            object a = new object(), b = new object(), c = new object();
            pane.SetObjectFilter(new[] { a, b, c });

            // Removing two of the three objects must leave exactly c, showing that each object
            // removed is taken out.
            pane.RemoveFromObjectFilter(new[] { a, b });

            Assert.Equal(new[] { c }, pane.GetObjectFilter());
            facade.Dispose();
        }

        [Fact]
        public async Task AnObjectAddedToAnEmptyFilterPassesIt()
        {
            var facade = await NewFacade();
            var paneVm = new GraphicsPaneViewModel(facade, true, GraphicViewRole.CrossSection, CrossSectionCutToyViewModel.DefaultCrossSectionGraphicSettings());
            var (_, factory, _) = RecordingProvider();
            var pane = AddPane(facade, paneVm, factory);
            object a = new object(), b = new object();

            // a filtered pane starts with nothing in its filter, so nothing passes until objects are given
            Assert.False(pane.DoesObjectPassFilter(a));
            pane.AddToObjectFilter(new[] { a });

            Assert.True(pane.DoesObjectPassFilter(a));
            // Only the added object passes; b, never added, still fails the filter.
            Assert.False(pane.DoesObjectPassFilter(b));
            facade.Dispose();
        }
    }
}
