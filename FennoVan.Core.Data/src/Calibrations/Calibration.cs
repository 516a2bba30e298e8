/*
 * Serializable, IMeasurable calibration record holding input keys, validity, parameter sets,
 * solver settings, a result, an active flag, and the keys of a workspace and a machine.
 */
using System.Collections.Generic;

using FennoVan.Core.Data.Calibrations.Parameters;
using FennoVan.Core.Data.Interfaces;

using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Calibrations
{
  [System.Serializable]
  public class Calibration : Item, IMeasurable
  {
    public List<BfKey> Inputs { get; set; } = new List<BfKey>();

    public bool? IsValid { get; set; }

    /// <summary>
    /// Each entry names its target through CalibrationParameters.Component, and the list starts
    /// empty.
    /// </summary>
    public List<CalibrationParameters> Parameters { get; set; } = new List<CalibrationParameters>();

    public CalibrationSettings Settings { get; set; }

    public bool IsActive { get; set; }

    public CalibrationResult Result { get; set; }

    public BfKey Workspace { get; set; }

    public BfKey Machine { get; set; }
  }
}
