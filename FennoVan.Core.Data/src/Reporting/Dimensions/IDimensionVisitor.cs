namespace FennoVan.Core.Data.Reporting.Dimensions
{
  /// <summary>
  /// Double dispatch over the dimension kinds (see Dimension.Accept).
  /// </summary>
  public interface IDimensionVisitor<out TResult>
  {
    TResult Visit(AngleDimension dimension);
    TResult Visit(DistanceDimension dimension);
    TResult Visit(FeatureDimension dimension);
    TResult Visit(FreePointDimension dimension);
  }
}
