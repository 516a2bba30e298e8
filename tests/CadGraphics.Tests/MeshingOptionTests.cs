using GARSALIA.Meshing;
using Xunit;

namespace CadGraphics.Tests
{
    public class MeshingOptionTests
    {
        // The job: GARSALIA.Data.Metrology's mesh maker builds grid settings and hands them to the (default) accumulator;
        // the accumulator reuses its work according to how the new settings compare to the old.
        [Fact]
        public void GridSettingsCompareReportsFirstDifferenceInPriorityOrder()
        {
            var cur = new MeshCreationGridSettings(0.02, true, true, false);
            var acc = MeshingOperationsFactoryTestDouble.GetInstance().CreatePassAccumulator(cur);
            Assert.NotNull(acc);

            Assert.Equal(MeshCreationGridSettings.CompareOutcomes.needsStripeFiltering,
                cur.SettingsCompare(new MeshCreationGridSettings(0.05, true, false, true)));
            Assert.Equal(MeshCreationGridSettings.CompareOutcomes.needsMiniGrids,
                cur.SettingsCompare(new MeshCreationGridSettings(0.05, true, true, true)));
            Assert.Equal(MeshCreationGridSettings.CompareOutcomes.needsFinalize,
                cur.SettingsCompare(new MeshCreationGridSettings(0.02, false, true, true)));
            // Turning finalize off, or toggling only the auto flag, needs nothing.
            var fin = new MeshCreationGridSettings(0.02, true, true, true);
            Assert.Equal(MeshCreationGridSettings.CompareOutcomes.unknown, fin.SettingsCompare(cur));
        }

        // Each subset check looks only at its own fields; the voxel size of the reduced cloud counts only for IsEqualTo.
        [Fact]
        public void ScanPassOptionSubsetsSeeOnlyTheirFields()
        {
            var a = new ScanPassAccumulatorOptions();
            var b = new ScanPassAccumulatorOptions(a);
            Assert.True(a.IsEqualTo(b));

            b.ReducedCloudVoxelSize *= 2;
            Assert.False(a.IsEqualTo(b));
            Assert.True(a.AreStripeFiltersEqual(b) && a.AreRoughMeshParamsEqual(b) && a.AreFinalMeshParamsEqual(b));

            b = new ScanPassAccumulatorOptions(a) { SmallestHoleInPart = 1 };
            Assert.False(a.AreStripeFiltersEqual(b));
            Assert.True(a.AreRoughMeshParamsEqual(b));

            b = new ScanPassAccumulatorOptions(a) { RoughMeshVoxelSize = 1 };
            Assert.False(a.AreRoughMeshParamsEqual(b));
            Assert.False(a.AreFinalMeshParamsEqual(b));
            Assert.True(a.AreStripeFiltersEqual(b));
        }
    }
}
