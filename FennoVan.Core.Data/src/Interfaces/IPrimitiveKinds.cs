namespace FennoVan.Core.Data.Interfaces
{
  /// <summary>Primitive with a characteristic point (its frame origin).</summary>
  public interface IPointPrimitive
  {
  }

  /// <summary>Primitive with an axis (its frame z axis).</summary>
  public interface IAxisPrimitive
  {
  }

  /// <summary>Primitive lying in a plane (its frame xy plane).</summary>
  public interface IPlanarPrimitive
  {
  }

  /// <summary>Item the path planner has to take into account.</summary>
  public interface IRelevantForPlanning
  {
  }
}
