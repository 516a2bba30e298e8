using GARSALIA.Core;
using GARSALIA.Graphics;
using Xunit;

namespace CadGraphics.Tests
{
    public class GraphicsTests
    {
        // The job: a pane gets its provider from the factory, adds entities and sets cameras; the
        // drawing-free provider keeps what it is given and answers with the default camera.
        [Fact]
        public void TestDoubleProviderTakesEntitiesAndCameras()
        {
            var gp = new GraphicsProviderFactoryTestDouble().GetNewInstance(null, null, null);
            gp.DisplayMode = DisplayMode.ShadedWithEdges;
            Assert.Equal(DisplayMode.ShadedWithEdges, gp.DisplayMode);

            var text = gp.AddText();
            text.SizeUnits = TextSizeUnits.Points;
            text.Text = "1";
            Assert.Equal("1", text.Text);
            Assert.NotSame(gp.AddPoint(), gp.AddPoint());

            var cam = gp.GetAutoscaledCamera(new NUnitVector(0, 0, 1), new NUnitVector(0, 1, 0));
            Assert.Equal(2.0, cam.FieldWidth);
            Assert.Equal(-5.0, cam.Position.z);
        }

        // A free-look camera puts its target 2.5 field sizes along the view direction, whatever the direction's length.
        [Fact]
        public void FreeLookAndRepositionedCameraKeepTheirDistance()
        {
            var cam = CameraState.GetFreeLookCamera(new NVector(1, 0, 0), new NUnitVector(0, 3, 0), new NUnitVector(0, 0, 1), 4);
            Assert.Equal(10.0, cam.Target.y, 12);
            Assert.Equal(1.0, cam.Target.x, 12);
            Assert.Equal(4.0, cam.FieldHeight);

            var moved = CameraState.GetRepositionedCamera(cam, new NVector(0, 0, 0), new NUnitVector(1, 0, 0), new NUnitVector(0, 0, 1));
            Assert.Equal(10.0, moved.Target.x, 12);
            Assert.Equal(4.0, moved.FieldWidth);
            Assert.Equal(1.0, cam.Position.x);
        }
    }
}
