/*
 * UI-category error with a null key that stores the folder name; PopMessage returns true.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.UI
{
    [Serializable]
    public class FolderDoesNotExistError : Error
    {
        public FolderDoesNotExistError(string folderName) : base(null, Category.UI)
        {
            FolderName = folderName;
        }

        public override bool PopMessage => true;

        public string FolderName { get; set; }
    }
}
