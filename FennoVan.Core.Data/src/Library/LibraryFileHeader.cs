/*
 * Describes a library file: its category, data type and type name, image bytes, size, file name
 * and display name.
 */
using System;

namespace FennoVan.Core.Data.Library
{
  [Serializable]
  public class LibraryFileHeader
  {
    public LibraryCategory Category { get; set; }

    public LanreFen.FennoVan.Core.Data.DataType Type { get; set; }

    public string TypeName { get; set; }

    public byte[] Image { get; set; }

    public double Size { get; set; }

    public string FileName { get; set; }

    public string Name { get; set; }
  }
}
