/*
 * Projects a caller's point onto ellipse, slot, cone and torus shapes using PrizMetrik geometry
 * objects. Each method first converts the frame origin, the shape's sizes and the point from the
 * caller's units profile into millimetres and radians. It then builds the PrizMetrik shape and
 * calls Project, which returns the nearest point and fills in a normal vector. The point is
 * converted back to the caller's units, and the normal is flipped for shapes with inward-positive
 * normals. Ellipse and slot points are also flattened into the shape's own plane.
 */
using System;
using System.Diagnostics;
using System.Text;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using PrizMetrik.Geometry;

namespace GARSALIA.Fitting.Geometry.PrizMetrik
{
    /// <summary>
    /// Adapts GARSALIA shapes to PrizMetrik geometry: inputs are converted from the caller's units to
    /// PrizMetrik units, results converted back.
    /// </summary>
    internal class PrizMetrikGeomMathProvider : IGeometryMathProvider
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("PrizMetrikGeomMathProvider");

        /// <summary>
        /// This is the target profile for every conversion: the PrizMetrik side works in
        /// millimetres and radians, and each result is converted from this profile back to the
        /// caller's.
        /// </summary>
        private PrizMetrikUnitsProfile _prizUnitsProfile = new PrizMetrikUnitsProfile();

        public PrizMetrikGeomMathProvider() { }

        /// <summary>
        /// Calls to this method are removed at compile time unless ENABLE_PRIZMETRIK_LOGGING is
        /// defined, and the body is empty either way.
        /// </summary>
        [Conditional("ENABLE_PRIZMETRIK_LOGGING")]
        void Log(string s) { }

        public bool ProjectPointToEllipse(Ellipse ellipse, NVector ptIn, UnitsProfile unitsProfile, out NVector projPt, out NUnitVector projNormal)
        {
            // Both outputs stay null whenever the method returns false.
            projPt = projNormal = null;

            NVector po = ellipse.Frame.GetTranslation().Convert(unitsProfile, _prizUnitsProfile);
            // The axes are unit directions, so unlike the origin they need no unit conversion.
            NUnitVector zAxis = ellipse.Frame.GetZAxis();
			NUnitVector xAxis = ellipse.Frame.GetXAxis();
			// Twice the stored axis values are passed on; for example, MajorAxis 5 in an inch
			// profile becomes 10 in, which converts to 254 mm.
			double majorAxis = UnitOfLength.Convert(ellipse.MajorAxis*2, unitsProfile, _prizUnitsProfile);
			double minorAxis = UnitOfLength.Convert(ellipse.MinorAxis*2, unitsProfile, _prizUnitsProfile);

            GeoEllipse PrzEllipse = new GeoEllipse();
            PrzEllipse.XYZIJK(po.x, po.y, po.z, zAxis.x, zAxis.y, zAxis.z, xAxis.x, xAxis.y, xAxis.z, majorAxis, minorAxis);

            var ptIntmp = ptIn.Convert(unitsProfile, _prizUnitsProfile);            
            GeoPoint pt = ptIntmp.GetGeoPoint();

            GeoUnitVector vOut = new GeoUnitVector();
            // Project returns the projected point and writes the surface normal into vOut; a null
            // result ends the call with false.
            GeoPoint ptProj = PrzEllipse.Project(pt, vOut);

			if (ptProj == null)
			{
                return false;
			}

            projPt = new NVector(ptProj.X, ptProj.Y, ptProj.Z);
			// The point is converted back before flattening, because the frame translation is in
			// caller units.
			projPt = projPt.Convert(_prizUnitsProfile, unitsProfile);
            projNormal = new NUnitVector(vOut.I, vOut.J, vOut.K);
            
			var frame = ellipse.Frame;
            // The point is taken into frame-local coordinates with !frame, its local z is cleared,
            // and frame maps it back, so it lies in the ellipse's plane; the normal is left
            // unchanged.
            var v1 = !frame * projPt;
            v1.z = 0;
            projPt = frame * v1;

			// Reverse flips the normal in place for shapes whose positive normals point inward.
			if (ellipse.InwardPositiveNormals)
            {
                projNormal.Reverse();
            }

			return true;
        }

		public bool ProjectPointToSlot(Slot slot, NVector ptIn, UnitsProfile unitsProfile, out NVector projPt, out NUnitVector projNormal)
        {
            projPt = null;
            projNormal = null;

            GeoClosedSlot.GdtClosedSlotType slotType;

            // Open maps to Open; every other slot type is treated as Closed.
            if (slot.SlotType == Slot.TypeOfSlot.Open)
            {
                slotType = GeoClosedSlot.GdtClosedSlotType.Open;
            }
            else
            {
                slotType = GeoClosedSlot.GdtClosedSlotType.Closed;
            }
            	        
	        NVector origin = slot.Frame.GetTranslation().Convert(unitsProfile, _prizUnitsProfile);
	        NUnitVector zAxis = slot.Frame.GetZAxis();
			NUnitVector xAxis = slot.Frame.GetXAxis();
			// Length and width are passed as stored, not doubled as they are for the ellipse.
			double majorAxis = UnitOfLength.Convert(slot.Length, unitsProfile, _prizUnitsProfile);
			double minorAxis = UnitOfLength.Convert(slot.Width, unitsProfile, _prizUnitsProfile);

            GeoClosedSlot PrzSlot = new GeoClosedSlot();
            var ptIntmp = ptIn.Convert(unitsProfile, _prizUnitsProfile);
            var pt = ptIntmp.GetGeoPoint();

            PrzSlot.XYZIJK(slotType, origin.x, origin.y, origin.z, zAxis.x, zAxis.y, zAxis.z, xAxis.x, xAxis.y, xAxis.z, majorAxis, minorAxis);

            GeoUnitVector vOut = new GeoUnitVector();
            GeoPoint ptProj = PrzSlot.Project(pt, vOut);
			if (ptProj == null)
			{
				return false;
			}

            projPt = new NVector(ptProj.X, ptProj.Y, ptProj.Z);
			projPt = projPt.Convert(_prizUnitsProfile, unitsProfile);
			projNormal = new NUnitVector(vOut.I, vOut.J, vOut.K);

	        var frame = slot.Frame;
            // This is the same plane flattening as for the ellipse, done in caller units.
            var v1 = !frame * projPt;
	        v1.z = 0;
            projPt = frame * v1;
			
	        if (slot.InwardPositiveNormals)
	        {
		        projNormal.Reverse();
	        }

            return true;
        }

        public bool ProjectPointToCone(Cone cone, NVector ptIn, UnitsProfile unitsProfile, out NVector projPt, out NUnitVector projNormal)
        {
            projPt = projNormal = null;

            NVector apex = cone.Frame.GetTranslation().Convert(unitsProfile, _prizUnitsProfile);
	        // Only the apex and axis direction define the cone; the frame's x axis is not passed.
	        NUnitVector vector = cone.Frame.GetZAxis();

			// The included angle is converted to radians; for example, 90 degrees becomes about
			// 1.5708.
			double angle = UnitOfAngle.Convert(cone.IncludedAngle, unitsProfile, _prizUnitsProfile);

            GeoCone PrzCone = new GeoCone();
            PrzCone.XYZIJKA(apex.x, apex.y, apex.z, vector.x, vector.y, vector.z, angle);
            
            var ptIntmp = ptIn.Convert(unitsProfile, _prizUnitsProfile);            
            GeoPoint pt = ptIntmp.GetGeoPoint();

            GeoUnitVector vOut = new GeoUnitVector();
            GeoPoint ptProj = PrzCone.Project(pt, vOut);

			if (ptProj == null)
			{
				return false;
			}

            // Unlike the ellipse and slot, the cone result is not flattened into any plane.
            projPt = new NVector(ptProj.X, ptProj.Y, ptProj.Z);
			projPt = projPt.Convert(_prizUnitsProfile, unitsProfile);
            projNormal = new NUnitVector(vOut.I, vOut.J, vOut.K);

			if (cone.InwardPositiveNormals)
			{
				projNormal.Reverse();
			}

			return true;
		}

        public bool ProjectPointToTorus(Torus torus, NVector ptIn, UnitsProfile unitsProfile, out NVector projPt, out NUnitVector projNormal)
        {
            projPt = projNormal = null;

            NVector origin = torus.Frame.GetTranslation().Convert(unitsProfile, _prizUnitsProfile);
	        NUnitVector vector = torus.Frame.GetZAxis();
			// The radii are passed as stored, without doubling.
			double majorRadius = UnitOfLength.Convert(torus.MajorRadius, unitsProfile, _prizUnitsProfile);
			double minorRadius = UnitOfLength.Convert(torus.MinorRadius, unitsProfile, _prizUnitsProfile);


            GeoTorus PrzTorus = new GeoTorus();
            PrzTorus.XYZIJK(origin.x, origin.y, origin.z, vector.x, vector.y, vector.z, majorRadius, minorRadius);

            
            var ptIntmp = ptIn.Convert(unitsProfile, _prizUnitsProfile);            
            GeoPoint pt = ptIntmp.GetGeoPoint();

            GeoUnitVector vOut = new GeoUnitVector();
            GeoPoint ptProj = PrzTorus.Project(pt, vOut);

			if (ptProj == null)
			{
				return false;
			}

            projPt = new NVector(ptProj.X, ptProj.Y, ptProj.Z);
			projPt = projPt.Convert(_prizUnitsProfile, unitsProfile);
            projNormal = new NUnitVector(vOut.I, vOut.J, vOut.K);

			if (torus.InwardPositiveNormals)
			{
				projNormal.Reverse();
			}

			return true;
        }
    }
}
