/*
 * Error carrying an unsupported file extension, with General category and no object key.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects
{
  [Serializable]
  public class FileTypeNotSupportedError : Error
  {
    public FileTypeNotSupportedError(string extension) : base(null, Category.General)
    {
      Extension = extension;
    }

    public string Extension { get; }
  }
}
