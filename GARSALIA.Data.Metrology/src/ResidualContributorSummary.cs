/*
 * Records the fit outcome for one residual contributor: a validity flag, linear and angular
 * summary results and the weight used. These are tied to the CubbyToyPair given to the
 * constructor, and ToString joins them into one line.
 */
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class ResidualContributorSummary
    {
        public bool IsValid;
        public Fitting.FitResults SummaryResultsLinear;
        public Fitting.FitResults SummaryResultsAngular;
        public WeightToyLinearAngular WeightUsed;

        public ResidualContributorSummary(Framework.CubbyToyPair residContrib)
        {
            ResidualCubbyToyPair = residContrib;
        }

        /// <summary>
        /// Falls back to the translated Strings.Name text when the pair's toy is null.
        /// </summary>
        public string Name => ResidualCubbyToyPair.toy?.Name ?? Strings.Name;

        public Framework.CubbyToyPair ResidualCubbyToyPair { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}, Valid {1}, Linear: {2}, Angular: {3}, Weight: {4}", Name, IsValid, SummaryResultsLinear, SummaryResultsAngular, WeightUsed);
        }
    }
}
