using System;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>
    /// A point as a shape: position at the frame origin, with an optional direction (frame Z)
    /// such as a surface normal. Projection gives the point itself.
    /// </summary>
    [Serializable]
    public class PointGeometry : GeometryBase, IPointReducible
    {
        private bool HasDirection;

        public PointGeometry()
        {
        }

        public PointGeometry(NVector position, NUnitVector direction)
        {
            if (direction != null)
                Frame.SetOriginAndZAxis(position, direction);
            else
                Frame.SetTranslation(position);
            HasDirection = direction != null;
        }

        public PointGeometry(PointGeometry source) : base(source)
        {
            HasDirection = source != null && source.HasDirection;
        }

        public new PointGeometry MakeCopy()
        {
            return (PointGeometry)MakeCopyOfThis();
        }

        public NVector GetReduciblePoint()
        {
            return GetOrigin();
        }

        /// <summary>The point itself; the normal is the point's direction, else towards the measured point.</summary>
        public override PointAndNormal ProjectPoint(NVector measuredPt)
        {
            var p = GetOrigin();
            NUnitVector n;
            if (HasDirection)
                n = Oriented(GetAxis());
            else
            {
                var d = measuredPt - p;
                n = d.Length() > 1e-15 ? new NUnitVector(d) : GetAxis();
            }
            return new PointAndNormal(p, n);
        }
    }

    /// <summary>A geometric point (same as PointGeometry; the name the display code imports).</summary>
    [Serializable]
    public class Point : PointGeometry
    {
        public Point()
        {
        }

        public Point(NVector position, NUnitVector direction = null) : base(position, direction)
        {
        }
    }
}
