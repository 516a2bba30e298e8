/*
 * Time stamp plus the Rms, Avg and Max of a fit; CalibrationResult extends it.
 */
using System;

namespace FennoVan.Core.Data.Fitting
{
  [Serializable]
  public class FitResult
  {
    #region Properties
    public DateTime TimeStamp { get; set; }
    public double   Rms       { get; set; }
    public double   Avg       { get; set; }
    public double   Max       { get; set; }
    #endregion
  }
}
