/*
 * Named subtype of TransformCalibrationParameters with no members of its own.
 */
using System;

namespace FennoVan.Core.Data.Calibrations.Parameters
{
  [Serializable]
  public class ToolCalibrationParameters : TransformCalibrationParameters
  {
  }
}
