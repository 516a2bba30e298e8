/*
 * Checks that copying a ToolingDefinition through its copy constructor keeps the derived
 * RetroProbeToolingType, its Ball tip setting, and the 0.2 radial and planar offsets read on the
 * copy.
 */
using UI.Settings.SettingsModels;
using Xunit;

namespace UI.Settings.Tests
{
    public class ToolingDefinitionTests
    {
        [Fact]
        public void CopyOfABallTipRetroProbeKeepsTheBallTipAndItsOffsets()
        {
            var ball = new RetroProbeToolingType(0.2, 0.2) { RetroProbe = RetroProbe.Ball };

            var copy = new ToolingDefinition(new ToolingDefinition { ToolingDefinitionType = ball, ProfileName = "Ball" });

            var copied = Assert.IsType<RetroProbeToolingType>(copy.ToolingDefinitionType);
            Assert.Equal(RetroProbe.Ball, copied.RetroProbe);
            Assert.Equal(0.2, copy.RadialOffset);
            Assert.Equal(0.2, copy.PlanarOffset);
        }
    }
}
