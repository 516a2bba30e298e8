/*
 * Creation behaviour with no settings of its own.
 */
using System;

namespace FennoVan.Core.Data.Features.Behaviours
{
  [Serializable]
  public class ProjectionBehaviour : CreationBehaviour
  {
  }
}
