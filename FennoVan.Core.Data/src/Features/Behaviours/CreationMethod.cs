/*
 * Enums for how features are created, fitted and offset.
 */
namespace FennoVan.Core.Data.Features.Behaviours
{
  public enum CreationMethod
  {
    None = 0,
    Construction = 1,
    Intersection = 2,
    Projection = 3,
    Frame = 4,
    FitToPoints = 5,
  }

  public enum FitType
  {
    LeastSquare = 0,
    MinCircumscribe = 1,
    MaxInscribe = 2
  }

  /// <summary>
  /// Above is 0, so default(PlanarOffsetMode) and an unset FitToPointsBehaviour.PlanarOffsetMode
  /// are Above, not None.
  /// </summary>
  public enum PlanarOffsetMode
  {
    Above = 0,
    None = 1,
    Below = 2
  }

  public enum RadialOffsetMode
  {
    None = 0,
    Inside = 1,
    Outside = 2
  }
}
