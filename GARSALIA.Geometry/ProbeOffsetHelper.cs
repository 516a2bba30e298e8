using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>A measured probe centre, the probe (ball) radius and its projection onto a shape.</summary>
    [Serializable]
    public class ProbeOffsetCompensationInput
    {
        public NVector probeCenter;
        public double probeOffset;
        public PointAndNormal projectionResults;
    }

    /// <summary>
    /// The deviation of the probed surface from the shape: signedDistance is positive on the side
    /// the projection normal points to; probeSufacePoint is where the probe touched.
    /// </summary>
    [Serializable]
    public class ProbeOffsetCompensationResult
    {
        public double signedDistance;
        public NVector probeSufacePoint;
        public NVector projectedPoint;

        public ProbeOffsetCompensationResult()
        {
        }

        public ProbeOffsetCompensationResult(ProbeOffsetCompensationResult source)
        {
            if (source == null) return;
            signedDistance = source.signedDistance;
            probeSufacePoint = source.probeSufacePoint?.MakeCopy();
            projectedPoint = source.projectedPoint?.MakeCopy();
        }

        public void ReverseSignedDistance()
        {
            signedDistance = -signedDistance;
        }
    }

    [Serializable]
    public class ProbeOffsetCompensationBundle
    {
        public ProbeOffsetCompensationInput ProbeCompInput;
        public ProbeOffsetCompensationResult ProbeCompResult;

        public ProbeOffsetCompensationBundle()
        {
        }

        public ProbeOffsetCompensationBundle(ProbeOffsetCompensationInput input, ProbeOffsetCompensationResult result)
        {
            ProbeCompInput = input;
            ProbeCompResult = result;
        }
    }

    /// <summary>
    /// Removes the probe radius from measured probe centres: the probe touched the surface
    /// probeOffset short of its centre, against the projection normal.
    /// </summary>
    public static class ProbeOffsetHelper
    {
        public static ProbeOffsetCompensationResult CompensateForProbe(ProbeOffsetCompensationInput input)
        {
            var proj = input.projectionResults;
            var result = new ProbeOffsetCompensationResult();
            if (proj?.point == null || input.probeCenter == null)
                return result;
            result.projectedPoint = proj.point.MakeCopy();
            var toCenter = input.probeCenter - proj.point;
            if (proj.normal != null)
            {
                result.signedDistance = proj.normal.Dot(toCenter) - input.probeOffset;
                result.probeSufacePoint = proj.point + proj.normal * result.signedDistance;
            }
            else
            {
                double len = toCenter.Length();
                result.signedDistance = len - input.probeOffset;
                result.probeSufacePoint = len > 1e-15 ? proj.point + toCenter * (result.signedDistance / len) : proj.point.MakeCopy();
            }
            return result;
        }

        public static double GetDistanceCompensatedForProbe(ProbeOffsetCompensationInput input)
        {
            return CompensateForProbe(input).signedDistance;
        }

        public static List<double> GetSignedErrorList(IEnumerable<ProbeOffsetCompensationBundle> bundles)
        {
            return bundles?.Where(b => b?.ProbeCompResult != null).Select(b => b.ProbeCompResult.signedDistance).ToList() ?? new List<double>();
        }
    }
}
