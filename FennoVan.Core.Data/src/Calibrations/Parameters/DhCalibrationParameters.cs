/*
 * Parameter set of four values, A, Alpha, D and Theta, which all default to zero.
 */
using System;

namespace FennoVan.Core.Data.Calibrations.Parameters
{
  [Serializable]
  public class DhCalibrationParameters : CalibrationParameters
  {
    public double A { get; set; }
    public double Alpha { get; set; }
    public double D { get; set; }
    public double Theta { get; set; }
  }
}
