/*
 * Simulation error for a motion that cannot be reached, keyed by the motion id or by no key.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects
{
  [Serializable]
  public class NotReachableError : Error
  {
    public NotReachableError(BfKey motionId) : base(motionId, Category.Simulation)
    {
    }
    public NotReachableError() : base(null, Category.Simulation) { }
  }
}
