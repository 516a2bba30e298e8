/*
 * UI-category error with a null key that stores the file name; PopMessage returns true.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.UI
{
    [Serializable]
    public class FileDoesNotExistError : Error
    {
        public FileDoesNotExistError(string fileName) : base(null, Category.UI)
        {
            FileName = fileName;
        }

        public override bool PopMessage => true;

        public string FileName { get; set; }
    }
}
