using System;

namespace FennoVan.Communication.Messaging.Services.Graphics
{
    /// <summary>
    /// Event to be used when sayin add metrology objects associated
    /// with the filename to their database.
    /// </summary>
    /// <seealso cref="ServiceEvent" />
    [Serializable]
    public class ImportCadToDBEvent : ServiceEvent
    {
        /// <summary>
        /// File name to import.
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="filename">File to be imported.</param>
        public ImportCadToDBEvent(string filename)
        {
            // The file name whose metrology objects should be added to the database.
            Filename = filename;
        }
    }
}
