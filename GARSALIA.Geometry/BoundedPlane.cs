using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>
    /// A plane with an outline: BoundingXYPointsInPlaneFrame hold the outline (or measured extent)
    /// as points in the plane's own frame (z = 0). Projection is still onto the unbounded plane.
    /// </summary>
    [Serializable]
    public class BoundedPlane : Plane
    {
        public List<NVector> BoundingXYPointsInPlaneFrame { get; set; } = new List<NVector>();

        public BoundedPlane()
        {
        }

        public BoundedPlane(NTransform frame) : base(frame)
        {
        }

        public BoundedPlane(Plane source) : base(source)
        {
            if (source is BoundedPlane b)
                BoundingXYPointsInPlaneFrame = CopyPoints(b.BoundingXYPointsInPlaneFrame);
        }

        public new BoundedPlane MakeCopy()
        {
            return (BoundedPlane)MakeCopyOfThis();
        }

        protected override GeometryBase MakeCopyOfThis()
        {
            var copy = (BoundedPlane)base.MakeCopyOfThis();
            copy.BoundingXYPointsInPlaneFrame = CopyPoints(BoundingXYPointsInPlaneFrame);
            return copy;
        }

        public override void Set(GeometryBase source)
        {
            base.Set(source);
            if (source is BoundedPlane b)
                BoundingXYPointsInPlaneFrame = CopyPoints(b.BoundingXYPointsInPlaneFrame);
        }

        private static List<NVector> CopyPoints(List<NVector> pts)
        {
            return pts?.Select(p => p?.MakeCopy()).ToList() ?? new List<NVector>();
        }

        /// <summary>A width x height rectangle centred on the plane origin.</summary>
        public void SetBoundingPoints(double width, double height)
        {
            double w = width / 2, h = height / 2;
            BoundingXYPointsInPlaneFrame = new List<NVector>
            {
                new NVector(-w, -h, 0), new NVector(w, -h, 0), new NVector(w, h, 0), new NVector(-w, h, 0),
            };
        }

        /// <summary>
        /// Outline from points given in world coordinates (pointsInWorld) or already in the plane
        /// frame; they are flattened onto the plane.
        /// </summary>
        public void SetBoundingPoints(IEnumerable<NVector> points, bool pointsInWorld = true)
        {
            var inv = !Frame;
            BoundingXYPointsInPlaneFrame = (points ?? new List<NVector>()).Where(p => p != null).Select(p =>
            {
                var local = pointsInWorld ? inv * p : p.MakeCopy();
                local.z = 0;
                return local;
            }).ToList();
        }

        public List<NVector> GetBoundingPointsInWorld()
        {
            return BoundingXYPointsInPlaneFrame?.Select(p => Frame * p).ToList() ?? new List<NVector>();
        }

        /// <summary>
        /// Moves the plane origin (within the plane) to the middle of the outline's extent; the
        /// outline stays where it is in the world.
        /// </summary>
        public void CenterPlaneWithinBoundingPoints()
        {
            if (BoundingXYPointsInPlaneFrame == null || BoundingXYPointsInPlaneFrame.Count == 0) return;
            double cx = (BoundingXYPointsInPlaneFrame.Min(p => p.x) + BoundingXYPointsInPlaneFrame.Max(p => p.x)) / 2;
            double cy = (BoundingXYPointsInPlaneFrame.Min(p => p.y) + BoundingXYPointsInPlaneFrame.Max(p => p.y)) / 2;
            Frame.SetTranslation(Frame * new NVector(cx, cy, 0));
            BoundingXYPointsInPlaneFrame = BoundingXYPointsInPlaneFrame.Select(p => new NVector(p.x - cx, p.y - cy, 0)).ToList();
        }

        /// <summary>Larger side of the outline's extent; null without an outline.</summary>
        public override double? GetSize()
        {
            if (BoundingXYPointsInPlaneFrame == null || BoundingXYPointsInPlaneFrame.Count == 0) return null;
            double dx = BoundingXYPointsInPlaneFrame.Max(p => p.x) - BoundingXYPointsInPlaneFrame.Min(p => p.x);
            double dy = BoundingXYPointsInPlaneFrame.Max(p => p.y) - BoundingXYPointsInPlaneFrame.Min(p => p.y);
            return Math.Max(dx, dy);
        }

        public override void ScaleLength(double s)
        {
            base.ScaleLength(s);
            BoundingXYPointsInPlaneFrame = BoundingXYPointsInPlaneFrame?.Select(p => p * s).ToList();
        }

        public override void SetWithRandomData()
        {
            base.SetWithRandomData();
            SetBoundingPoints(RandomSize(), RandomSize());
        }
    }
}
