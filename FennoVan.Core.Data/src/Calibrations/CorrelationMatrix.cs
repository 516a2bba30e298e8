using System;
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Calibrations
{
  /// <summary>
  /// Correlations between the calibrated parameters: Values[i, j] relates Parameters[i] and Parameters[j].
  /// </summary>
  [Serializable]
  public class CorrelationMatrix
  {
    public List<string> Parameters { get; set; } = new List<string>();
    public Matrix Values { get; set; }
  }
}
