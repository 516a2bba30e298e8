/*
 * Parameter set of six doubles, X, Y, Z, Rx, Ry and Rz, shared by the base and tool parameter
 * subtypes.
 */
using System;

namespace FennoVan.Core.Data.Calibrations.Parameters
{
  [Serializable]
  public class TransformCalibrationParameters : CalibrationParameters
  {
    public double X { get; set; }

    public double Y { get; set; }

    public double Z { get; set; }

    public double Rx { get; set; }

    public double Ry { get; set; }

    public double Rz { get; set; }
  }
}
