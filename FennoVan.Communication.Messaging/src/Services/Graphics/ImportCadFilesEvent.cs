using System;
using System.Collections.Generic;

namespace FennoVan.Communication.Messaging.Services.Graphics
{
    /// <summary>
    /// An event to ask to import CAD files.
    /// <para>
    /// The event message is a 
    /// <see cref="Dictionary{String, Tuple{Boolean, Boolean}}"/> where the key is the
    /// file name and the value is a tuple. The first value in the tuple is
    /// the read only value, the second is the include properties value.
    /// </para>
    /// </summary>
    /// <seealso cref="ServiceEvent" />
    [Serializable]
    public class ImportCadFilesEvent : ServiceEvent
    {
        /// <summary>
        /// Gets or sets the files to import.
        /// </summary>
        public Dictionary<string, Tuple<bool, bool>> FilesToImport { get; set; }

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="cadFiles">List of files to import and if the properties should be included.</param>
        public ImportCadFilesEvent(Dictionary<string, Tuple<bool, bool>> cadFiles)
        {
            // Each key is a file name, so a file can appear only once. Item1 of the tuple is
            // read-only and Item2 is include-properties.
            FilesToImport = cadFiles;
        }
    }
}
