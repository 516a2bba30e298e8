/*
 * Error reporting a FileAction, with General category and no object key.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects
{
  [Serializable]
  public class FileHandlingError : Error
  {
    public FileHandlingError(FileAction action) : base(null, Category.General)
    {
      FileAction = action;
    }

    public FileAction FileAction { get; }
  }
}
