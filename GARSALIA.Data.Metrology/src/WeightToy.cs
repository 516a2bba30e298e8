/*
 * Holds a single overall weight, defaulting to 1, for residual weighting, with exact checks for
 * the neutral value 1 and the null value 0 that subclasses extend.
 */
using System;
using System.Linq;
using System.Text;
using GARSALIA.Fitting;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class WeightToy : MetrologyBuildingToy, IResidualsWeights
    {
        public double OverallWeight
        {
            get => overallWeight;
            set => overallWeight = value;
        }

        private double overallWeight = 1.0;

        public WeightToy()
        {
        }

        public WeightToy(WeightToy source)
        {
            Set(source);
        }

        public WeightToy(double magWeight)
        {
            OverallWeight = magWeight;
        }

        /// <summary>
        /// Exact floating-point equality, so 0.9999999 is not treated as one.
        /// </summary>
        public virtual bool IsOne()
        {
            return OverallWeight == 1.0;
        }

        public virtual bool IsZero()
        {
            return OverallWeight == 0.0;
        }

        public void Set(WeightToy source)
        {
            // Copies only the overall weight, not base toy state.
            OverallWeight = source.overallWeight;
        }

        public override string ToString()
        {
            // For weight 2 this gives "Overall Weight: 2".
            var sb = new StringBuilder();

            sb.Append($"Overall Weight: {this.overallWeight}");
            return sb.ToString();
        }

        public double GetOverallWeight()
        {
            return OverallWeight;
        }
    }
}
