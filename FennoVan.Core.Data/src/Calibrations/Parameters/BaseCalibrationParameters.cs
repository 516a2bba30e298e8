/*
 * Named subtype of TransformCalibrationParameters that inherits all six values unchanged.
 */
using System;

namespace FennoVan.Core.Data.Calibrations.Parameters
{
  [Serializable]
  public class BaseCalibrationParameters : TransformCalibrationParameters
  {
  }
}
