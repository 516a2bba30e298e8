/*
 * Abstract base of every entry in Calibration.Parameters; Component holds the key of the item the
 * set applies to.
 */
using System;

using FennoVan.Core.Data.Modelling.Joints;

using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Calibrations.Parameters
{
  [Serializable]
  public abstract class CalibrationParameters : Item
  {
    public BfKey Component { get; set; }
  }
}
