/*
 * Creation behaviour with no settings, so memberwise Clone copies nothing extra.
 */
using System;

namespace FennoVan.Core.Data.Features.Behaviours
{
  [Serializable]
  public class ConstructionBehaviour : CreationBehaviour
  {
  }
}
