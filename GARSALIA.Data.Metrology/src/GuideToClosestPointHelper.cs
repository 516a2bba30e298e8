using System.Collections.Generic;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    public class GuideToClosestPointHelper
    {
        public class CandidatePoint
        {
            public string name;
            public NVector point;
            public NUnitVector normal; //if we have access to a measured normal, we will be able to provide a different classification
        }

        public void AddPoint(string name, NVector point, NUnitVector normal=null)
        {
            // The list is created on first add; ClearPoints sets it back to null rather than
            // emptying it.
            if (Points == null) Points = new List<CandidatePoint>();
            Points.Add(new CandidatePoint() {name = name, point = point, normal = normal});
        }

        public void ClearPoints()
        {
            Points = null;
        }

        /// <summary>
        /// Test a point for closeness
        /// </summary>
        /// <param name="testPoint"></param>
        /// <param name="offset">The offset for the test point from geometry. Zero if we have fits or pure CAD data, non-zero if we are still in a guide phase. Computed from a 'short-cut' type guess. Only really useful for axes if we have more than two circles, and will be an expensive computation</param>
        /// <returns></returns>
        public CandidatePoint CheckPoint(NVector testPoint, double offset)
        {
            // With no candidates there is nothing to guide to, so this returns null.
            if ((Points?.Count??0)<1) return null;
            CandidatePoint bestPointSoFar = null;
            // Candidates 1e6 units or more away are never chosen; if every candidate is that far,
            // this returns null.
            double distToPoint = 1e+6;
            foreach (CandidatePoint point in Points)
            {
                //we're screening for position first
                double candidateDist = testPoint.Distance(point.point);
                // On a tie the earlier candidate wins, because the test uses greater-or-equal. The
                // offset and the normals are not used here.
                if (candidateDist>=distToPoint) continue;
                bestPointSoFar = point;
                distToPoint = candidateDist;
            }
            return bestPointSoFar;
        }

        private List<CandidatePoint> Points { get; set; }
    }
}
