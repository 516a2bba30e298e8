/*
 * Base for warnings. It fixes severity to Warning and defaults the category to Other.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.WarningObjects
{
  [Serializable]
  public class Warning : StatusObject
  {
    public Warning(BfKey objectKey, Category category = Category.Other) : base(category, Severity.Warning, objectKey) {}
  }
}
