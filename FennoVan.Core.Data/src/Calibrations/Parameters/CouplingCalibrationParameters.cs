/*
 * Parameter set with a single CouplingRatio, which starts at zero.
 */
using System;

namespace FennoVan.Core.Data.Calibrations.Parameters
{
  [Serializable]
  public class CouplingCalibrationParameters : CalibrationParameters
  {
    public double CouplingRatio { get; set; } = default(double);
  }
}
