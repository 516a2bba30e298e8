/*
 * Base for info status objects. It fixes severity to Info and defaults the category to Other.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.InfoObjects
{
  [Serializable]
  public class Info : StatusObject
  {
    public Info(BfKey objectKey, Category category = Category.Other) : base(category, Severity.Info, objectKey) { }
  }
}
