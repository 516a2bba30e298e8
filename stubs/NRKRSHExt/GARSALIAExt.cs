// Stand-in for GARSALIA.NRKRSHExt.GARSALIAExt, a native (C++/CLI) extension that reads the Reshaper kernel's own
// per-vertex and per-point tables (deviations, scores, projected points and normals) that the kernel fills during
// comparison, and writes scores into a cloud. Not served. The kernel stand-in computes no comparison, so it holds no
// such tables: reads find nothing (outputs left as given, non-zero status); written scores are kept with the cloud.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ZalviRio.Cloud;
using ZalviRio.Mesh;
using ZalviRio.Point;
using ZalviRio.Math;

namespace GARSALIA.NRKRSHExt
{
    public class GARSALIAExt
    {
        /// <summary>Status the kernel tables are read with when there is none to read.</summary>
        public const int NoKernelTable = -1;

        private static readonly ConditionalWeakTable<IMGCloud, List<double>> cloudScores = new ConditionalWeakTable<IMGCloud, List<double>>();

        public int GetDeviationValuesVrtx(IMGPolyhedron poly, List<double> scores, ref double max, ref double min)
        {
            return NoKernelTable;
        }

        public int GetScoreGlobalVrtx(IMGPolyhedron poly, List<float> scores)
        {
            return NoKernelTable;
        }

        public int GetDeviationValPointsAndNormalTri(IMGCloud cloud, double[] deviations, MGPointT<double>[] projected,
            MGVectorT<double>[] normals, ref double max, ref double min)
        {
            return NoKernelTable;
        }

        public int AddScoreValue(IMGCloud cloud, IList<double> scores)
        {
            cloudScores.Remove(cloud);
            cloudScores.Add(cloud, scores.ToList());
            return 0;
        }
    }
}
