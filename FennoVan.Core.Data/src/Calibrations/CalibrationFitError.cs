/*
 * FitError subtype that carries an Error vector and an OrientationError vector instead of scalars.
 */
using FennoVan.Core.Data.Fitting;

using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Calibrations
{
  [System.Serializable]
  public class CalibrationFitError : FitError
  {
    public Vector Error { get; set; }
    public Vector OrientationError { get; set; }
  }
}
