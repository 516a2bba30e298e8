/*
 * Checks that matching nominal to actual points by name reports duplicate actual names through the
 * out flag, while the single nominal still gets only one match.
 */
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using Xunit;

namespace DataMetrology.Tests
{
    public class BestFitPointsHelperTests
    {
        [Fact]
        public void NameMatch_FlagsTwoActualsWithTheSameName_AndMatchesTheNominalOnce()
        {
            var nominals = new List<PointToy> { new PointToy { Name = "P1", Point = new NVector(0, 0, 0) } };
            var actuals = new List<PointToy>
            {
                new PointToy { Name = "P1", Point = new NVector(0, 0, 0) },
                new PointToy { Name = "P1", Point = new NVector(9, 0, 0) },
            };

            var matches = BestFitPointsHelper.NameMatchPointSets(nominals, actuals, out bool redundantNames);

            // Both actuals are named P1, which sets the flag even though their coordinates differ.
            Assert.True(redundantNames);
            Assert.Single(matches);
        }
    }
}
