/*
 * Tests that HOOPSCameraState copies position, target, up vector and field size from an HPS camera
 * kit. They also check that validating bounds swaps a zero-size box for a unit sphere at its
 * centre, while a flat box keeps its own extent.
 */
using GARSALIA.Graphics.HOOPSVisualize;
using Xunit;

namespace HOOPSVisualize.Tests
{
	public class CameraAndBoundsTests
	{
		[Fact]
		public void CameraStateHandedToTheContainerCarriesTheOperatorsCamera()
		{
			var kit = new HPS.CameraKit()
				.SetPosition(new HPS.Point(0, 0, 10)).SetTarget(new HPS.Point(1, 2, 3)).SetUpVector(new HPS.Vector(0, 1, 0))
				.SetField(4, 3).SetNearLimit(0.5f);

			// The field is 4 by 3, the position is at z = 10 and the target has y = 2; each value
			// must read back from the state.
			var state = new HOOPSCameraState(kit);

			Assert.Equal(4, state.FieldWidth, 6);
			Assert.Equal(3, state.FieldHeight, 6);
			Assert.Equal(10, state.Position.z, 6);
			Assert.Equal(2, state.Target.y, 6);
			Assert.Equal(1, state.UpVector.y, 6);
		}

		[Fact]
		public void DegenerateBoundsFallBackToAUnitSphereAtTheirCentreWhileFlatOnesStand()
		{
			// Both corners are at (1, 2, 3), so the box has no volume at all.
			var point = new HPS.BoundingKit().SetVolume(new HPS.SimpleCuboid(new HPS.Point(1, 2, 3), new HPS.Point(1, 2, 3)));
			// This box is a 2 × 2 square with zero depth, which is flat but not degenerate.
			var flat = new HPS.BoundingKit().SetVolume(new HPS.SimpleCuboid(new HPS.Point(0, 0, 0), new HPS.Point(2, 2, 0)));

			point.Validate().ShowVolume(out var sphere, out _);
			flat.Validate().ShowVolume(out var flatSphere, out _);

			Assert.Equal(1f, sphere.radius);
			Assert.Equal(new HPS.Point(1, 2, 3), sphere.center);
			// Half the diagonal of the square is √8 / 2 ≈ 1.414, so the flat box's sphere fits its
			// own extent.
			Assert.True(flatSphere.radius > 1.4f && flatSphere.radius < 1.42f);
			// Validate returns the same kit instance for valid bounds.
			Assert.Same(flat, flat.Validate());
		}
	}
}
