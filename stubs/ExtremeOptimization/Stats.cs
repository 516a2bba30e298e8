// Stand-in for Extreme Optimization's Extreme.Statistics.Stats (commercial library, not available
// here): the median is computed by MathNet.Numerics.
namespace Extreme.Statistics
{
    public static class Stats
    {
        public static double Median(double[] values)
        {
            return MathNet.Numerics.Statistics.Statistics.Median(values);
        }
    }
}
