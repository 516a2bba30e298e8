using System;

namespace GARSALIA.Core
{
    /// <summary>A point with the surface normal there (a projection result).</summary>
    [Serializable]
    public class PointAndNormal
    {
        public NVector point;
        public NUnitVector normal;
        public bool edgeProjection;

        public PointAndNormal() { }

        /// <summary>
        /// Copies fields as they are. point is an NVector reference shared with the source, not
        /// cloned.
        /// </summary>
        public PointAndNormal(PointAndNormal p)
        {
            point = p.point;
            normal = p.normal;
            edgeProjection = p.edgeProjection;
        }

        /// <summary>
        /// edgeProjection stays false with this constructor.
        /// </summary>
        public PointAndNormal(NVector point, NUnitVector normal)
        {
            this.point = point;
            this.normal = normal;
        }
    }
}
