/*
 * Checks that AddRegion stores its own copy of a region. Changing ptToPt through
 * regions.regions[0] must leave the caller's region at 10.
 */
using Xunit;

namespace GARSALIA.Instruments.Tests
{
    public class ActionParamRegionTests
    {
        [Fact]
        public void A_distance_changed_on_the_stored_copy_leaves_the_added_region_alone()
        {
            var region = new ActionParamRegion("Window") { ptToPt = new ActionParamDoubleWithRange("Point To Point", 10, 0.1, 1000) };
            var regions = new ActionParamRegions("Scan Regions");
            regions.AddRegion(region);

            regions.regions[0].ptToPt.value = 20;

            Assert.Equal(10, region.ptToPt.value);
        }
    }
}
