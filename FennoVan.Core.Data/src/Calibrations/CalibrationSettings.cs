/*
 * SolverSettings plus position and orientation weights, which both default to 1.0 and so count
 * equally.
 */
using FennoVan.Core.Data.Framework;

namespace FennoVan.Core.Data.Calibrations
{
  [System.Serializable]
  public class CalibrationSettings : SolverSettings
  {
    public double PositionWeight { get; set; } = 1.0;

    public double OrientationWeight { get; set; } = 1.0;
  }
}
