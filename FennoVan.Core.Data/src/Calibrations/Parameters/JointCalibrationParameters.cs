/*
 * Parameter set holding ZeroOffset, GearRatio and TorsionalElasticity values for X, Y and Z; all
 * default to 0, so an unset GearRatio is 0, not 1.
 */
using System;

using FennoVan.Core.Data.Modelling.Joints;

using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Calibrations.Parameters
{
  [Serializable]
  public class JointCalibrationParameters : CalibrationParameters
  {
    public double ZeroOffset { get; set; }
    public double GearRatio { get; set; }
    public double TorsionalElasticityX { get; set; }
    public double TorsionalElasticityY { get; set; }
    public double TorsionalElasticityZ { get; set; }
  }
}
