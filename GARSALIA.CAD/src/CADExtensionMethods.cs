/*
 * Extension method deciding whether two geometry objects describe the same CAD feature. It
 * compares sphere, plane or cylinder pairs of matching type against a length tolerance and a fixed
 * angle limit, and writes a diagnostic string into reason.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.CAD
{
    public static class CADExtensionMethods
    {
        /// <summary>
        /// Indicates if two geometry objects represent the same CAD feature
        /// such as 2 cylinders with the same centerline
        /// </summary>
        /// <param name="lhs"></param>
        /// <param name="rhs"></param>
        /// <param name="lengthTol">length units must be same as input geometry</param>
        /// <param name="reason"></param>
        /// <returns></returns>
        public static bool IsSameCADFeature(this GeometryBase lhs, GeometryBase rhs, double lengthTol, ref string reason)
        {
            // retVal only records that lhs and rhs formed a supported pair. It is never returned;
            // it only decides at the end whether the unsupported-type reason is written.
            bool retVal = false;
            
            
            var objSpere = lhs as Sphere;
            var rhsSphere = rhs as Sphere;

            if ((objSpere != null) && (rhsSphere != null))
            {
                retVal = true;
                // Spheres match when their centres (frame translations) are closer than lengthTol
                // and their radii differ by less than lengthTol; e.g. with lengthTol 0.01, centres
                // 0.005 apart and radii 2.000 and 2.004 match.
                var distance = (rhsSphere.Frame.GetTranslation() - objSpere.Frame.GetTranslation()).Length();
                var sizeDelta = Math.Abs(rhsSphere.Radius - objSpere.Radius);
                var isSamePos = distance < lengthTol;
                var isSameSize = sizeDelta < lengthTol;

                if (isSamePos && isSameSize)
                {
                    reason = "same sphere, samePos=" + isSamePos + ", deltaPos=" + distance + ", sameSize=" +
                             isSameSize + ", deltaSize=" + sizeDelta;
                    return true;
                }
            }

            var objPlane = lhs as Plane;
            var plane = rhs as Plane;

            if ((objPlane != null) && (plane != null))
            {
                retVal = true;
                // Planes match when their frame Z axes differ in angle by under 0.001, regardless
                // of direction, and rhs's origin lies within lengthTol of lhs's plane, measured as
                // the absolute value of EvaluatePoint.
                var axisAngleDelta = objPlane.Frame.GetZAxis().AngleBetweenIgnoreSign(plane.Frame.GetZAxis());
                var axisPosDelta = Math.Abs(objPlane.EvaluatePoint(plane.Frame.GetTranslation()));
                var isSameAxisAngle = axisAngleDelta < 0.001;
                var isSameAxisPos = axisPosDelta < lengthTol;
                if (isSameAxisAngle && isSameAxisPos)
                {
                    reason = "same plane, sameAxisAngle=" + isSameAxisAngle + ", deltaAxisAngle=" + axisAngleDelta +
                             ", sameAxisPos=" + isSameAxisPos + ", deltaAxis=" + axisPosDelta;

                    return true;
                }
            }

            
            var objCyl = lhs as Cylinder;
            var cyl = rhs as Cylinder;

            if ((objCyl != null) && (cyl != null))
            {
                retVal = true;
                var axisAngleDelta = objCyl.Frame.GetZAxis().AngleBetweenIgnoreSign(cyl.Frame.GetZAxis());
                // After !objCyl.Frame is applied to rhs's origin, z is zeroed so only the x and y
                // components count toward pDelta. Cylinders match on axis angle under 0.001 and
                // pDelta below lengthTol.
                var axisPosDelta = (!objCyl.Frame * cyl.Frame.GetTranslation());
                axisPosDelta.z = 0;
                double pDelta = axisPosDelta.Length();
                var radiusDelta = Math.Abs(cyl.Radius - objCyl.Radius);
                var isSameAxisAngle = axisAngleDelta < 0.001;
                var isSameAxisPos = pDelta < lengthTol;
                if (isSameAxisAngle && isSameAxisPos)
                {
                    reason = "same cylinder, sameAxisAngle=" + isSameAxisAngle + 
                             ", deltaAxisAngle=" + axisAngleDelta +
                             ", sameAxisPos=" + isSameAxisPos + 
                             ", deltaAxis=" + pDelta;

                    return true;
                }
            }

            // When a supported pair fails its tolerances, reason keeps whatever the caller passed
            // in; only mismatched or unsupported types get this message.
            if (!retVal)
            {
                reason = "non-matching or unsupported type comparison";
            }
            return false;
        }
    }
}
