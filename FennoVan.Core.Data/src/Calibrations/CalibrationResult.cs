/*
 * Extends FitResult's Rms, Avg and Max with orientation counterparts, plus a range of motion and a
 * correlation matrix that stay null until set.
 */
using FennoVan.Core.Data.Fitting;

using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Calibrations
{
  [System.Serializable]
  public class CalibrationResult : FitResult
  {
    public double OrientationRms { get; set; }

    public double OrientationAvg { get; set; }

    public double OrientationMax { get; set; }

    public JointSet RangeOfMotion { get; set; } = null;

    public CorrelationMatrix Correlation { get; set; } = null;
  }
}
