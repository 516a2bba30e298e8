using System;
using System.IO;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology.Drawings;

namespace GARSALIA.Data.Metrology
{
    //The first crack at making drawings has some deficiencies.  For one thing, a lot of art objects are siblings of the toy they annotate.
    //This does not satisfy the false requirement that, upon deleting an annotation, a view of the original toy is brought back to "remind"
    //the user to perform annotations.  Also, there are issues where the annotations from a source toy do not necessarily end up in the correct drawing.
    //The point now is to flatten the toys that go into a drawing, but maintain the concept of reminding the creator that something is an annotation.
    [Serializable()]
    public class EmbeddedFileToy : MetrologyBuildingToy
    {
        #region View Model

        MemoryStream memFile;
        public MemoryStream MemFile
        {
            get { return memFile; }
            set => memFile = value;
        }

        string fileName;
        public string FileName
        {
            get { return fileName; }
            set => fileName = value;
        }

        /// <summary>
        /// Reads the whole file into memory, so the item no longer depends on the path afterwards.
        /// Errors opening the file throw rather than returning false.
        /// </summary>
        public bool InsertFile(string path)
        {
            FileName = Path.GetFileName(path);

            MemoryStream tempFileHolder = new MemoryStream();
            using (FileStream fs = File.OpenRead(path))
                fs.CopyTo(tempFileHolder);
            // Rewind so the next reader starts at the first byte, not at the end left by the copy.
            tempFileHolder.Seek(0, SeekOrigin.Begin);

            MemFile = tempFileHolder;
            return true;
        }

        /// <summary>
        /// Throws if no file has been inserted, since MemFile is null then. Overwrites any file
        /// already at the path.
        /// </summary>
        public bool ExtractFile(string path)
        {
            // Rewind first, because a previous extract leaves the stream at its end and would
            // write an empty file.
            MemFile.Seek(0, SeekOrigin.Begin);
            using (FileStream fs = File.Create(path))
                MemFile.CopyTo(fs);

            return true;
        }

        #endregion
    }
}
