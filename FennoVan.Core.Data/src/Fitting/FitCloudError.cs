/*
 * FitError subtype with no members of its own.
 */
namespace FennoVan.Core.Data.Fitting
{
  [System.Serializable]
  public class FitCloudError : FitError
  {
  }
}
