/*
 * Empty base for fit errors, subclassed for points, clouds and calibration.
 */
namespace FennoVan.Core.Data.Fitting
{
  [System.Serializable]
  public class FitError
  {
  }
}
