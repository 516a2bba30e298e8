/*
 * Warning and error thresholds for Rms, Avg and Max, where each warning limit is half its error
 * limit.
 */
namespace FennoVan.Core.Data.Fitting
{
  public static class FitResultLimits
  {
    public const double RmsWarningLimit = 0.5;
    public const double RmsErrorLimit = 1.0;

    public const double AvgWarningLimit = 0.5;
    public const double AvgErrorLimit = 1.0;

    public const double MaxWarningLimit = 0.5;
    public const double MaxErrorLimit = 1.0;
  }
}
