/*
 * Info counterpart of FileHandlingError: it reports a FileAction with General category, reusing
 * the FileAction type from the error namespace.
 */
using LanreFen.FennoVan.Core.StatusObjects.ErrorObjects;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.InfoObjects
{
  [Serializable]
  public class FileHandlingInfo : Info
  {
    public FileHandlingInfo(FileAction action) : base(null, Category.General)
    {
      FileAction = action;
    }

    public FileAction FileAction { get; }
  }
}
