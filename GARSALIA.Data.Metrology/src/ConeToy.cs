/*
 * ConeToy wraps a Cone geometry object as a feature and forwards Length straight to it.
 * SetPhysicalProperties gives the target its own copy of the cone. GetDimensionsInner builds
 * annotation data from the cone's Frame, Length and IncludedAngle. It treats the cone's radius as
 * zero at z = 0 and full at z = Length, and produces three groups: a length dimension beside the
 * axis with two leader lines, a diameter dimension across the z = Length end with two leader
 * lines, and an included-angle arc with one leader line along each side.
 */
using System;
using GARSALIA.Core;
using System.Xml.Serialization;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
	/// <summary>
	/// A cone feature.
	/// </summary>
	[Serializable]
	public class ConeToy : PhysicalToy, IDirection, IPointReducible, IRay, IProjectionTarget, ILength
	{
		// The geometric object

		private Cone coneGeom = new Cone();

		#region Constant
		public override string DescriptiveName
		{
			get { return Strings.Cone; }
		}
		#endregion

		#region properties

		public Cone ConeGeom
		{
			get { return coneGeom; }
			// The setter stores the given Cone reference as it is, so a caller that keeps that
			// object can still change this feature's geometry.
			set { coneGeom = value; }
		}

        public override GeometryBase GetGeometry()
        {
            return ConeGeom;
        }
		#endregion // properties

		#region Construction / Destruction ---

		public ConeToy()
		{
		}

		public ConeToy(ConeToy source)
		{
			Set(source);
		}

		#endregion // construction

		public override void SetPhysicalProperties(PhysicalToy source)
		{
			base.SetPhysicalProperties(source);

			// When the source is some other PhysicalToy, the cast gives null and only the base
			// properties are copied.
			ConeToy ctSource = source as ConeToy;

			if (ctSource != null)
			{
				// MakeCopy keeps the two toys from sharing one Cone, so later edits to one do not
				// move the other.
				ConeGeom = ctSource.ConeGeom.MakeCopy();
			}
		}

		public double Length
		{
			get { return this.ConeGeom.Length; }
			set { this.ConeGeom.Length = value; }
		}

		protected override System.Collections.Generic.List<DimensionableCharacteristic> GetDimensionsInner()
		{
			var geometry = this.ConeGeom;
			// A missing geometry yields null rather than an empty list.
			if (geometry == null)
				return null;

			System.Collections.Generic.List<DimensionableCharacteristic> returnList =
				new System.Collections.Generic.List<DimensionableCharacteristic>();

			// Despite its name, this holds the tangent of half the included angle, with degrees
			// turned into radians by DtoR. Multiplying it by Length gives the radius at z =
			// Length: with a 60° angle and Length 10, tan 30° ≈ 0.577 and the radius is ≈ 5.77.
			double halfIncludedAngleRadian = System.Math.Tan(NumConst.DtoR * (geometry.IncludedAngle / 2.0));
			var radiusAtApex = halfIncludedAngleRadian * geometry.Length;
			double maxRadialDim = radiusAtApex;
			double offset = maxRadialDim*0.1;

			// The extension length is the larger of 20% of the end radius and 10% of the length.
			// With radius 5.77 and Length 10 that is max(1.15, 1.0) = 1.15.
			double xLength = System.Math.Max(radiusAtApex * 0.2, geometry.Length * 0.05 * 2.0);
			double xOffset = radiusAtApex + xLength;

			DimensionableCharacteristicLeaderLine leader1 = new DimensionableCharacteristicLeaderLine()
			{
				ID = DimensionableCharacteristicID.LeaderLine,
				ptA = geometry.Frame * new NVector(offset, 0, 0),
				ptB = geometry.Frame * new NVector(offset + xOffset, 0, 0)
			};
			returnList.Add(leader1);

			DimensionableCharacteristicLeaderLine leader2 = new DimensionableCharacteristicLeaderLine()
			{
				ID = DimensionableCharacteristicID.LeaderLine,
				ptA = geometry.Frame * new NVector(radiusAtApex + offset, 0, geometry.Length),
				ptB = geometry.Frame * new NVector(radiusAtApex + offset + xLength, 0, geometry.Length)
			};
			returnList.Add(leader2);

			// The length dimension line sits halfway along the second leader's extension, at x =
			// radius + offset + xLength/2.
			double lengthOffset = radiusAtApex + offset + xLength / 2.0;
			DimensionableCharacteristicLength radlength = new DimensionableCharacteristicLength()
			{
				ID = DimensionableCharacteristicID.Length,
				ptA = geometry.Frame * new NVector(lengthOffset, 0, 0),
				ptB = geometry.Frame * new NVector(lengthOffset, 0, geometry.Length)
			};
			returnList.Add(radlength);

			// Now, let's do a horizontal diameter dimension
			maxRadialDim = 2.0 * radiusAtApex;
			offset = maxRadialDim * 0.2;
			xLength = maxRadialDim * 0.05 * 2.0;
			xOffset = radiusAtApex * 1.25;

			double xStart = offset;
			double xEnd = xStart + xOffset + xLength / 2.0;
			leader1 = new DimensionableCharacteristicLeaderLine()
			{
				ID = DimensionableCharacteristicID.LeaderLine,
				ptA = geometry.Frame * new NVector(radiusAtApex, xStart, geometry.Length),
				ptB = geometry.Frame * new NVector(radiusAtApex, xStart + xOffset + xLength, geometry.Length)
			};
			returnList.Add(leader1);

			leader2 = new DimensionableCharacteristicLeaderLine()
			{
				ID = DimensionableCharacteristicID.LeaderLine,
				ptA = geometry.Frame * new NVector(-radiusAtApex, xStart, geometry.Length),
				ptB = geometry.Frame * new NVector(-radiusAtApex, xStart + xOffset + xLength, geometry.Length)
			};
			returnList.Add(leader2);

			radlength = new DimensionableCharacteristicLength()
			{
				ID = DimensionableCharacteristicID.Diameter,
				ptA = geometry.Frame * new NVector(-radiusAtApex, xEnd, geometry.Length),
				ptB = geometry.Frame * new NVector(radiusAtApex, xEnd, geometry.Length)
			};
			returnList.Add(radlength);
			#region include angle and angle length marker as well

			double horizOffset = maxRadialDim * 0.05 * 2.0;

			double sinHalfIncludedAngleRad = System.Math.Sin(NumConst.DtoR * (geometry.IncludedAngle / 2.0));
			double cosHalfIncludedAngleRad = System.Math.Cos(NumConst.DtoR * (geometry.IncludedAngle / 2.0));
			// r / sin(half angle) equals Length / cos(half angle), which is the slant distance
			// from the apex to the rim. The angle marker is scaled from that distance.
			var baseDimOffset = radiusAtApex/sinHalfIncludedAngleRad;
			double vertOffset = baseDimOffset * 0.05;
			xOffset = baseDimOffset * 0.1;

			double dimOffset = vertOffset + baseDimOffset;
			// The arc radius is 1.05 slant + 0.1 slant + 0.1r, so the arc lies just outside the
			// cone's rim.
			double arcRadius = dimOffset + xOffset + horizOffset / 2.0;
			double vertRadialX = arcRadius * sinHalfIncludedAngleRad; //the bigger the angle the more bad action
			var vertRadialY = arcRadius * cosHalfIncludedAngleRad;

			// Removing the frame translation turns the two arc points into direction vectors from
			// the apex, one along each side of the cone in the frame's x–z plane.
			NVector ptAX = geometry.Frame * new NVector(vertRadialX, 0, vertRadialY) - geometry.Frame.GetTranslation();
			NVector ptBX = geometry.Frame * new NVector(-vertRadialX, 0, vertRadialY) - geometry.Frame.GetTranslation();

			NVector largeVec = new NVector(ptAX);
			NVector tinyVec = new NVector();
			// tinyVec is normal to the plane of the two sides. mediumVec is the in-plane
			// perpendicular, so the dimension frame has x along one side, and the arc from 0 to
			// IncludedAngle reaches the other side.
			tinyVec.Cross(ptAX, ptBX);
			NVector mediumVec = new NVector();
			mediumVec.Cross(tinyVec, largeVec);

			NTransform ncDimTrans = new NTransform(geometry.Frame);
			ncDimTrans.SetAxes(new NUnitVector(largeVec), new NUnitVector(mediumVec), new NUnitVector(tinyVec));

			DimensionableCharacteristicAngle angledim = new DimensionableCharacteristicAngle()
			{
				ID = DimensionableCharacteristicID.IncludedAngle,
				Frame = ncDimTrans,
				Radius = arcRadius,
				StartAngle = 0.0,
				EndAngle = geometry.IncludedAngle
			};
			returnList.Add(angledim);

			// Each side's leader runs from 1.05 slant out to horizOffset/2 beyond the arc radius,
			// so it crosses the arc.
			double ptOfX1 = dimOffset * sinHalfIncludedAngleRad;
			double ptOfY1 = dimOffset * cosHalfIncludedAngleRad;

			double ptCX1 = (dimOffset + horizOffset + xOffset) * sinHalfIncludedAngleRad;
			double ptCY1 = (dimOffset + horizOffset + xOffset) * cosHalfIncludedAngleRad;

			// The leader line there gets elongated by horiztonalOffset

			DimensionableCharacteristicLeaderLine plane1 = new DimensionableCharacteristicLeaderLine()
			{
				ID = DimensionableCharacteristicID.LeaderLine,
				ptA = geometry.Frame * new NVector(ptOfX1, 0.0, ptOfY1),
				ptB = geometry.Frame * new NVector(ptCX1, 0.0, ptCY1)
			};
			returnList.Add(plane1);

			DimensionableCharacteristicLeaderLine plane2 = new DimensionableCharacteristicLeaderLine()
			{
				ID = DimensionableCharacteristicID.LeaderLine,
				ptA = geometry.Frame * new NVector(-ptOfX1, 0.0, ptOfY1),
				ptB = geometry.Frame * new NVector(-ptCX1, 0.0, ptCY1)
			};
			returnList.Add(plane2);

			#endregion

			return returnList;
		}

    }
}
