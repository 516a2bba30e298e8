/*
 * Warning keyed by an object, with a caller-chosen category defaulting to Other, and no extra
 * data.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.WarningObjects
{
  [Serializable]
  public class DependeciesWarning : Warning
  {
    public DependeciesWarning(BfKey objectKey, Category category = Category.Other) : base(objectKey, category) { }
  }
}
