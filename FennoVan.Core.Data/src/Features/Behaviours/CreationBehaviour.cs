/*
 * Cloneable base for Feature behaviours, where Clone makes a shallow memberwise copy.
 */
using System;

namespace FennoVan.Core.Data.Features.Behaviours
{
  [Serializable]
  public class CreationBehaviour : ICloneable
  {
    #region Clone(s)
    public virtual object Clone()
    {
      return MemberwiseClone();
    }
    #endregion
  }
}
