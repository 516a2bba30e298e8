/*
 * One probed measurement: a point, its probing direction and radius, plus an optional projected
 * point and normal. Each constructor and Set wrap every vector in a new NVector or NUnitVector
 * built from the given one. Convert works on the result of MakeCopy and scales it, and Scale
 * changes only length values, leaving both direction vectors alone and the angle factor unused.
 * ToString and Dump write each vector as x,y,z in DoubleFormatString, with empty text for a null
 * vector.
 */
namespace GARSALIA.GDT
{
    using GARSALIA.Core;
    
    [System.Serializable]
    public class GDTMeasurement
    {          
        public NVector Point { get; set; }

        public NUnitVector ProbingDirection { get; set; }

        public double Radius { get; set; }

        public NVector ProjectedPoint { get; set; }

        public NUnitVector ProjectedNormal { get; set; }

        public GDTMeasurement()
        {            
        }

        /// <summary>
        /// Null vector arguments stay null, and the projected point and normal are null when
        /// omitted.
        /// </summary>
        public GDTMeasurement(NVector point, NUnitVector probingDirection, double radius,
            NVector projectedPoint = null, NUnitVector projectedNormal = null)
        {
            Point = point != null ? new NVector(point) : null;
            ProbingDirection = probingDirection != null ? new NUnitVector(probingDirection) : null;
            Radius = radius;
            ProjectedPoint = projectedPoint != null ? new NVector(projectedPoint) : null;
            ProjectedNormal = projectedNormal != null ? new NUnitVector(projectedNormal) : null;
        }

        public GDTMeasurement(GDTMeasurement source)
        {
            Set(source);
        }

        public void Set(GDTMeasurement source)
        {
            Point = source?.Point != null ? new NVector(source.Point) : null;
            ProbingDirection = source?.ProbingDirection != null ? new NUnitVector(source.ProbingDirection) : null;
            // A null source clears all four vectors and sets Radius to 0.
            Radius = source?.Radius ?? 0;
            ProjectedPoint = source?.ProjectedPoint != null ? new NVector(source.ProjectedPoint) : null;
            ProjectedNormal = source?.ProjectedNormal != null ? new NUnitVector(source.ProjectedNormal) : null;
        }

        public override string ToString()
        {
            var format = GDTBase.DoubleFormatString;
            string p = "";
            if (Point != null)
            {
                p = Point.x.ToString(format) + "," + Point.y.ToString(format) + "," + Point.z.ToString(format);
            }
            string probDir = "";
            if (ProbingDirection != null)
            {
                probDir = ProbingDirection.x.ToString(format) + "," + ProbingDirection.y.ToString(format) + "," + ProbingDirection.z.ToString(format);
            }
            string projPt = "";
            if (ProjectedPoint != null)
            {
                projPt = ProjectedPoint.x.ToString(format) + "," + ProjectedPoint.y.ToString(format) + "," + ProjectedPoint.z.ToString(format);
            }
            string projNorm = "";
            if (ProjectedNormal != null)
            {
                projNorm = ProjectedNormal.x.ToString(format) + "," + ProjectedNormal.y.ToString(format) + "," + ProjectedNormal.z.ToString(format);
            }

            // Every label is always written, so missing vectors show as empty values, e.g.
            // "ProjectedPoint: , ProjectedNormal: ".
            return "Point: " + p + ", ProbingDir: " + probDir +
                ", Radius: " + Radius.ToString(format) +
                ", ProjectedPoint: " + projPt + ", ProjectedNormal: " + projNorm;
        }

        public GDTMeasurement Convert(UnitsProfile from, UnitsProfile to)
        {
            // The scaling below acts on the result of MakeCopy rather than on this object; equal
            // profiles return it unscaled.
            var x = this.MakeCopy();

            if (from == to)
            {
                return x;
            }

            var sLength = UnitOfLength.GetConversionFactor(from.LengthUnits, to.LengthUnits);
            var sAngle = UnitOfAngle.GetConversionFactor(from.AngleUnits, to.AngleUnits);

            x.Scale(sLength, sAngle);
            return x;
        }

        /// <summary>
        /// Point and ProjectedPoint go through their own Scale with sLength and Radius is
        /// multiplied, e.g. 0.5 becomes 1 for sLength = 2; the unit vectors are not touched.
        /// </summary>
        public void Scale(double sLength, double sAngle)
        {
            Point?.Scale(sLength);
            Radius *= sLength;            
            ProjectedPoint?.Scale(sLength);
        }

        public void Dump(string indent, LogMethod logger)
        {
            var format = GDTBase.DoubleFormatString;
            string p = "";
            if (Point != null)
            {
                p = Point.x.ToString(format) + "," + Point.y.ToString(format) + "," + Point.z.ToString(format);
            }
            string probDir = "";
            if (ProbingDirection != null)
            {
                probDir = ProbingDirection.x.ToString(format) + "," + ProbingDirection.y.ToString(format) + "," + ProbingDirection.z.ToString(format);
            }
            string projPt = "";
            if (ProjectedPoint != null)
            {
                projPt = ProjectedPoint.x.ToString(format) + "," + ProjectedPoint.y.ToString(format) + "," + ProjectedPoint.z.ToString(format);
            }
            string projNorm = "";
            if (ProjectedNormal != null)
            {
                projNorm = ProjectedNormal.x.ToString(format) + "," + ProjectedNormal.y.ToString(format) + "," + ProjectedNormal.z.ToString(format);
            }

            // Writes one line of point, direction, radius, projected point and normal, each vector
            // in parentheses such as (1,2,3) and every number in the e16 format.
            logger($"{indent}(" + p + "), (" + probDir + "), " + Radius.ToString(format) + ", (" + projPt + "), (" + projNorm + ")");
        }
    }
}
