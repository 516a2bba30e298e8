using System;

namespace FennoVan.Communication.Messaging.Services.ImportExport
{
    /// <summary>
    /// Event that the <see cref="ImportExportInput"/> is complete.
    /// </summary>
    /// <seealso cref="ServiceEvent" />
    [Serializable]
    public class ImportCompletedEvent : ServiceEvent
    {
        #region Properties

        /// <summary>
        /// Full path and file name to the import file.
        /// </summary>
        public string ImportFile { get; }
        #endregion
        #region Constructors

        /// <summary>
        /// Event that the <see cref="ImportExportInput"/> is complete.
        /// </summary>
        /// <param name="importFile">Full path and filename to the import file.</param>
        public ImportCompletedEvent(string importFile)
        {
            // ImportFile is get-only, so this is the only place it is set.
            ImportFile = importFile;
        }
        #endregion
    }
}
