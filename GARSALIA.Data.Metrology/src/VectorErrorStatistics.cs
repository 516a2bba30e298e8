/*
 * Summarizes a list of error magnitudes as a count, minimum, maximum, largest absolute value and
 * RMS. It also stores each vector error as an origin plus a delta with a sign flag.
 * VectorGroupItem builds its delta from probe-compensation results, reports its length with a
 * sign, and can be moved by a scaling transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class VectorErrorStatistics
    {
        public int Count { get; set; }
        public double MinMagnitude { get; set; }
        public double MaxMagnitude { get; set; }
        public double MaxAbsMagnitude { get; set; }
        public double RMSMagnitude { get; set; }

        public VectorErrorStatistics()
        {
        }

        public VectorErrorStatistics(IList<double> errors)
        {
            Compute(errors);
        }

        public VectorErrorStatistics(StatisticsDouble inputStats)
        {
            Count = inputStats.Count;
            MinMagnitude = inputStats.Min;
            MaxMagnitude = inputStats.Max;
            MaxAbsMagnitude = inputStats.MaxAbs;
            RMSMagnitude = inputStats.Rms;
        }

        /// <summary>
        /// Example: errors {-3, 1, 2} give Count 3, MinMagnitude -3 and MaxMagnitude 2. A null or
        /// empty list sets the magnitude values to zero.
        /// </summary>
        public void Compute(IList<double> errors)
        {
            if (errors != null && errors.Count > 0)
            {
                Count = errors.Count;
                MinMagnitude = errors.Min();
                MaxMagnitude = errors.Max();
                MaxAbsMagnitude = errors.MaxAbs();
                RMSMagnitude = errors.RMS();
            }
            else
            {
                MinMagnitude = MaxMagnitude = MaxAbsMagnitude = RMSMagnitude = 0;
            }
        }

        public override string ToString()
        {
            return $"VectorErrorStats: Count {Count}, MaxAbs {MaxAbsMagnitude}, RMS {RMSMagnitude}";
        }
    }

    [Serializable]
    public class VectorGroupItem
    {
        //the reference/input point location
        public NVector Origin { get; set; } = new NVector();

        //the delta the scanned value is from the Origin point
        public NFreeVector Delta { get; set; } = new NFreeVector();

        public bool IsDeltaPositive { get; set; }

        public object SourceEntity { get; set; }

        public VectorGroupItem()
        {
        }
        /// <summary>
        /// Writes the source values through Set into this item's own Origin and Delta objects
        /// rather than taking the source's references; SourceEntity is shared by reference.
        /// </summary>
        public VectorGroupItem(VectorGroupItem source)
        {
            Origin.Set(source.Origin);
            Delta.Set(source.Delta);
            IsDeltaPositive = source.IsDeltaPositive;
            SourceEntity = source.SourceEntity;
        }

        /// <summary>
        /// Origin is a copy of the projected point, and Delta runs from it to the probe surface
        /// point. A signed distance of exactly 0 counts as positive.
        /// </summary>
        public VectorGroupItem(ProbeOffsetCompensationInput projInput,
                        ProbeOffsetCompensationResult compResult)
        {
            Origin = projInput.projectionResults.point.MakeCopy();
            Delta = (compResult.probeSufacePoint - Origin).ToFreeVector();
            IsDeltaPositive = compResult.signedDistance >= 0.0;
        }

        public VectorGroupItem(ProbeOffsetCompensationBundle projBundle)
            : this(projBundle.ProbeCompInput,
                   projBundle.ProbeCompResult)
        {
        }

        /// <summary>
        /// Example: a delta of length 0.5 with IsDeltaPositive false gives -0.5; a null Delta gives
        /// 0.
        /// </summary>
        public double GetSignedMagnitude()
        {
            double magnitude = Delta?.Length() ?? 0.0;
            if (!IsDeltaPositive)
                magnitude = -magnitude;
            return magnitude;
        }

        public double GetMagnitude()
        {
            return Delta?.Length() ?? 0.0;
        }

        public NVector GetEndPoint()
        {
            // The scanned location: Origin moved by Delta.
            return Origin + Delta;
        }
        /// <summary>
        /// Both parts are replaced by their transformed results, so GetEndPoint reflects the same
        /// transform.
        /// </summary>
        public void TransformItem(NScalingTransform deltaTrans)
        {
            Origin = deltaTrans * Origin;
            Delta = deltaTrans * Delta;
        }
    }
}
