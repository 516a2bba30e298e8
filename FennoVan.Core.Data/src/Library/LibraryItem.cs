/*
 * Library leaf that pairs a file header with the stored Item.
 */
using System;

namespace FennoVan.Core.Data.Library
{
  [Serializable]
  public class LibraryItem : LibraryBase
  {
    public LibraryFileHeader Header { get; set; }
    public Item Item { get; set; }
  }
}
