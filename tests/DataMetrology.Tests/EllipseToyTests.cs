using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using Xunit;

namespace DataMetrology.Tests
{
    public class EllipseToyTests
    {
        [Fact]
        public void Proximity_OfATargetAboveTheEllipsePlane_WithinTwiceTheMajorAxis_IsItsDistanceFromTheCurve()
        {
            // Semi-axes 5 and 1 in the world XY plane; the target is 3 above the plane and 1 outside the
            // end of the major axis.
            var ellipse = new EllipseToy { EllipseGeom = new Ellipse(new NTransform(), 5, 1) };
            var target = new TargetToy { Point = new NVector(6, 0, 3) };

            var proximity = ellipse.GetProximityToFeature(target, false);

            Assert.NotNull(proximity);
            Assert.Equal(1, proximity.Value, 6);
        }
    }
}
