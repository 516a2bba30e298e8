using GARSALIA.Core;
using GARSALIA.Graphics;
using Xunit;

namespace CadGraphics.Tests
{
    public class CameraStateTests
    {
        // A camera collapsed onto its target is repaired to the usual distance instead of staying on the target.
        [Fact]
        public void EnsureValidMovesACameraSittingOnItsTargetBackToTheDesiredDistance()
        {
            var collapsed = CameraState.GetFreeLookCamera(new NVector(1, 2, 3), new NUnitVector(1, 0, 0), new NUnitVector(0, 0, 1), 0);
            Assert.Equal(0.0, (collapsed.Position - collapsed.Target).Length());

            var cam = collapsed.EnsureValid();

            Assert.Equal(2.0, cam.FieldWidth);
            Assert.Equal(5.0, (cam.Position - cam.Target).Length(), 12);
            Assert.Equal(3.0, cam.Target.z, 12);
        }
    }
}
