using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>
    /// A set of clipping planes: a point behind any plane (on the side its normal points away
    /// from) is clipped; a point in front of all of them is kept.
    /// </summary>
    [Serializable]
    public class ClippingPlaneSet : IClippingSet
    {
        private readonly List<Plane> _planes;
        [NonSerialized] private List<NTransform> _inverses;

        public ClippingPlaneSet(IEnumerable<Plane> planes)
        {
            _planes = planes.Where(p => p?.Frame != null).Select(p => p.MakeCopy()).ToList();
        }

        public ClippingPlaneSet(ClippingPlaneSet source) : this(source._planes)
        {
        }

        /// <summary>The union of two sets; either may be null.</summary>
        public static ClippingPlaneSet CombineSets(ClippingPlaneSet a, ClippingPlaneSet b)
        {
            if (a == null) return b;
            if (b == null) return a;
            return new ClippingPlaneSet(a._planes.Concat(b._planes));
        }

        public void Transform(NTransform t)
        {
            foreach (var p in _planes) p.Frame = t * p.Frame;
            _inverses = null;
        }

        /// <summary>True when both sets hold as many planes, pairwise equal within tolerance.</summary>
        public bool IsEqualWithinTolerance(ClippingPlaneSet other)
        {
            if (other == null || other._planes.Count != _planes.Count) return false;
            for (int i = 0; i < _planes.Count; i++)
                if (!_planes[i].IsEqualWithinTolerance(other._planes[i])) return false;
            return true;
        }

        public bool IsPointClipped(NVector point)
        {
            var inverses = _inverses ??= _planes.Select(p => !p.Frame).ToList();
            return inverses.Any(inv => (inv * point).z < 0);
        }
    }
}
