/*
 * Cloneable base for Feature.Constraint, where Clone is a shallow memberwise copy.
 */
using System;

namespace FennoVan.Core.Data.Features.Constraints
{
  [Serializable]
  public class FeatureConstraint : ICloneable
  {
    #region Clone(s)
    public virtual object Clone()
    {
      return MemberwiseClone();
    }
    #endregion
  }
}
