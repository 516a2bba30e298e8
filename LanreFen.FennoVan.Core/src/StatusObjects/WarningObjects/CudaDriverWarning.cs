/*
 * Warning recording a driver version and a minimum driver version as ints. It has no key, and the
 * category defaults to Collision.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.WarningObjects
{
  [Serializable]
  public class CudaDriverWarning : Warning
  {
    public CudaDriverWarning(int driverVersion, int minDriverVersion, Category category = Category.Collision) : base(null, category)
    {
      DriverVersion = driverVersion;
      MinDriverVersion = minDriverVersion;
    }
    public int DriverVersion { get; }
    public int MinDriverVersion { get; }
  }
}
