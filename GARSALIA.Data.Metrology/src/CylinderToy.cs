/*
 * CylinderToy wraps a Cylinder geometry object as a feature and forwards Radius and Length
 * straight to it. SetPhysicalProperties gives the target its own copy of the cylinder.
 * GetDimensionsInner builds annotation data in the cylinder's Frame: a length dimension beside the
 * cylinder's side from z = 0 to z = Length, and a diameter dimension across the z = Length end,
 * each with two leader lines.
 */
using System;
using GARSALIA.Core;
using System.Xml.Serialization;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
	/// <summary>
	/// A cylinder feature.
	/// </summary>
	[Serializable]
	public class CylinderToy : PhysicalToy, IDirection, IRadius, IRay, IProjectionTarget, ILength
	{
		// The geometric object
		private Cylinder cylinderGeom = new Cylinder();

		#region Constant
		public override string DescriptiveName
		{
			get { return Strings.Cylinder; }
		}
		#endregion

		#region Properties ---

		public Cylinder CylinderGeom
		{
			get { return cylinderGeom; }
			// The setter keeps the passed reference, so the caller and this toy share that
			// Cylinder.
			set { cylinderGeom = value; }
		}

        public override GeometryBase GetGeometry()
        {
            return CylinderGeom;
        }

		#endregion // end properties

		#region Construction / Destruction ---

		public CylinderToy()
		{
		}

		public CylinderToy(CylinderToy source)
		{
			Set(source);
		}

		#endregion // construction ---

		public override void SetPhysicalProperties(PhysicalToy source)
		{
			base.SetPhysicalProperties(source);

			CylinderToy ctSource = source as CylinderToy;

			if (ctSource != null)
			{
				// MakeCopy keeps source and target from sharing one Cylinder instance.
				CylinderGeom = ctSource.CylinderGeom.MakeCopy();
			}
		}

		/// <summary>
		/// Get Nominal for cylinder
		/// </summary>
		/// <returns>origin of cylinder</returns>
		public override NVector GetNVector()
		{
			// The cylinder's origin is returned as this feature's single representative vector.
			return CylinderGeom.GetOrigin();
		}

		/// <summary>
		/// do a radial projection
		/// </summary>
		public override double? GetProximityToFeature(TargetToy target, bool useRadialOffset)
		{
			// The caller's useRadialOffset is ignored, and the base is always asked for radial
			// proximity.
			return base.GetProximityToFeature(target, true);
		}

		public double Radius
		{
			get { return this.CylinderGeom.Radius; }
			set { this.CylinderGeom.Radius = value; }
		}

		public double Length
		{
			get { return this.CylinderGeom.Length; }
			set { this.CylinderGeom.Length = value; }
		}

		protected override System.Collections.Generic.List<DimensionableCharacteristic> GetDimensionsInner()
		{
			var geometry = this.CylinderGeom;
			// A null geometry returns null, not an empty list.
			if (geometry == null)
				return null;

			System.Collections.Generic.List<DimensionableCharacteristic> returnList =
				new System.Collections.Generic.List<DimensionableCharacteristic>();

			double offset, xLength, xOffset;
			
			// This variable used to be called maxRadialDim before refactoring
			offset = System.Math.Max(geometry.Radius * 0.1, geometry.Length * 0.025);

			// Continuing that example, xLength = 4 and xOffset = 2. Both leaders then run from x =
			// 6 to x = 12, one at z = 0 and one at z = 40.
			xLength = geometry.Length * 0.05 * 2.0;
			xOffset = xLength / 2.0;

			DimensionableCharacteristicLeaderLine leader1 = new DimensionableCharacteristicLeaderLine()
			{
				ID = DimensionableCharacteristicID.LeaderLine,
				ptA = geometry.Frame * new NVector(geometry.Radius + offset, 0, 0),
				ptB = geometry.Frame * new NVector(geometry.Radius + offset + xOffset + xLength, 0, 0)
			};
			returnList.Add(leader1);

			DimensionableCharacteristicLeaderLine leader2 = new DimensionableCharacteristicLeaderLine()
			{
				ID = DimensionableCharacteristicID.LeaderLine,
				ptA = geometry.Frame * new NVector(geometry.Radius + offset, 0, geometry.Length),
				ptB = geometry.Frame * new NVector(geometry.Radius + offset + xOffset + xLength, 0, geometry.Length)
			};
			returnList.Add(leader2);

			double xStart = geometry.Radius + offset;
			// xEnd = 6 + 2 + 2 = 10, so the length dimension runs at x = 10 from z = 0 to z = 40,
			// inside the leaders' extent.
			double xEnd = xStart + xOffset + xLength / 2.0;
			DimensionableCharacteristicLength lengthDim = new DimensionableCharacteristicLength()
			{
				ID = DimensionableCharacteristicID.Length,
				ptA = geometry.Frame * new NVector(xEnd, 0, 0),
				ptB = geometry.Frame * new NVector(xEnd, 0, geometry.Length)
			};
			returnList.Add(lengthDim);

			// Now, let's do a horizontal diameter dimension
			double maxRadialDim = 2.0 * geometry.Radius;
			offset = maxRadialDim * 0.2;
			xLength = maxRadialDim * 0.05 * 2.0;
			xOffset = geometry.Radius*1.25;

			xStart = offset;
			xEnd = xStart + xOffset + xLength / 2.0;
			leader1 = new DimensionableCharacteristicLeaderLine()
			{
				ID = DimensionableCharacteristicID.LeaderLine,
				ptA = geometry.Frame * new NVector(geometry.Radius, xStart, geometry.Length),
				ptB = geometry.Frame * new NVector(geometry.Radius, xStart + xOffset + xLength, geometry.Length)
			};
			returnList.Add(leader1);

			leader2 = new DimensionableCharacteristicLeaderLine()
			{
				ID = DimensionableCharacteristicID.LeaderLine,
				ptA = geometry.Frame * new NVector(-geometry.Radius, xStart, geometry.Length),
				ptB = geometry.Frame * new NVector(-geometry.Radius, xStart + xOffset + xLength, geometry.Length)
			};
			returnList.Add(leader2);

			// The diameter line sits at y = 2 + 6.25 + 0.5 = 8.75 and spans from +Radius to
			// −Radius.
			lengthDim = new DimensionableCharacteristicLength()
			{
				ID = DimensionableCharacteristicID.Diameter,
				ptA = geometry.Frame * new NVector( geometry.Radius, xEnd, geometry.Length),
				ptB = geometry.Frame * new NVector(-geometry.Radius, xEnd, geometry.Length)
			};
			returnList.Add(lengthDim);

			return returnList;
		}
	}
}
