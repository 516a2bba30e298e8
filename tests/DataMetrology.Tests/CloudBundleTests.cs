using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Xunit;

namespace DataMetrology.Tests
{
    public class CloudBundleTests
    {
        /// <summary>
        /// One pass from a scanner placed 100 along x; the bundle's clip plane (z = 0) is later bound to a
        /// second instrument. The voxel cloud keeps the pass's world place before and after.
        /// </summary>
        [Fact]
        public void VoxelCloud_StaysInPlace_WhenTheClipPlaneIsBoundToAnotherInstrument()
        {
            var bld = TestBuilding.New();
            var scanner = bld.AddTestInstrument("Scanner");
            scanner.InstTrans.SetTranslation(new NVector(100, 0, 0));
            var tracker = bld.AddTestInstrument("Tracker");
            var bundle = bld.AddCloudBundle(bld.Root, "Bundle", true).Toy<CloudBundle>();
            var pass = bld.AddMeasuredPointCloud(bundle.GetScanBucket(), "Pass").Toy<MeasuredCloudToy>();
            pass.SetInstrument(scanner);
            pass.AddPoints(new[] { new NPoint(1, 2, 5) });
            pass.Compute(new List<SpawnedChange>());
            var clip = bundle.GetClippingPlaneBucket().GetSpecificChildToysAndDrillContainers<Construction>().Single();
            clip.GetActualPhysicalToyOrAdd().Valid = true;

            foreach (var planeInstrument in new[] { null, tracker })
            {
                clip.SoleInputInstrument = planeInstrument;
                Assert.True(bundle.Compute(new List<SpawnedChange>()));

                var vox = bundle.GetVoxelReducedCloud();
                TestBuilding.Near(new NVector(101, 2, 5), vox.GetCloudToWorldOrIdentity() * vox.GetAllPoints().Single());
            }
        }
    }
}
