/*
 * General-category warning with no key and no data beyond its type.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.WarningObjects
{
  [Serializable]
  public class PasteNotPossibleWarning : Warning
  {
    public PasteNotPossibleWarning() : base(null, Category.General)
    {
    }
  }
}
