/*
 * Fit error that holds Error, RadialError and PlanarError as doubles.
 */
namespace FennoVan.Core.Data.Fitting
{
  [System.Serializable]
  public class FitPointError : FitError
  {
    public double Error { get; set; }
    public double RadialError { get; set; }
    public double PlanarError { get; set; }
  }
}
