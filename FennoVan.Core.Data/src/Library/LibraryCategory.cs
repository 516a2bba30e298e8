/*
 * Library node that holds child nodes; Children is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace FennoVan.Core.Data.Library
{
  [Serializable]
  public class LibraryCategory : LibraryBase
  {
    public List<LibraryBase> Children { get; set; }
  }
}
