/*
 * Abstract named node of a library tree of categories and items.
 */
using System;

namespace FennoVan.Core.Data.Library
{
  [Serializable]
  public abstract class LibraryBase
  {
    public string Name { get; set; }
  }
}
