using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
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
            var b = bld.AddPoint(bld.Root, "B", new NVector(3, 4, 0));

            var comparison = new AddComparisonCommand(facade);
            await comparison.Run();
            var compared = comparison.NewToy;
            Assert.NotNull(compared.GetInputBucket());
            await facade.Undo();
            Assert.Null(compared.GetBuilding());
            await facade.Redo();
            Assert.Same(bld, compared.GetBuilding());

            var drift = new AddDriftCheckCommand(facade, inst);
            await drift.Run();
            Assert.NotNull(drift.NewToy.GetTouchstoneBucket());

            var watch = new AddWatchWindowToyCommand(new List<IProjectionTarget> { (IProjectionTarget)b.GetToy() }, facade);
            await watch.Run();
            var window = (WatchWindowToy)watch.FirstNewCubbyCreated.GetToy();
            Assert.Contains(b.GetToy(), window.GetReferenceBucket().GetSpecificChildToysAndDrillContainers<PointToy>());

            var length = new CreateConstructionCommand(facade, new DimensionBehaviorLength(), false, inputCubbies: new List<Cubby> { a, b });
            await length.Run();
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
            Assert.Null(cut.GetBuilding());
        }
    }
}
