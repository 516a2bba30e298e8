/*
 * Scores a joint set for inverse kinematics; the composite form also writes results into an array
 * supplied by the caller.
 */
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Common.Solver
{
  public interface IIkCost
  {
    double CalculateCost(JointSet jointValues);  
  }

  public interface IIkCostComposite : IIkCost
  {
    void CalculateCost(JointSet jointValues, double[] costArray);
  }
}
