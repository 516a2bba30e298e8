using System;

namespace FennoVan.Communication.Messaging.Services.ImportExport
{
    /// <summary>
    /// Event that notifies that the <see cref="ImportExportInput"/> has started to import file.
    /// </summary>
    /// <seealso cref="ServiceEvent" />
    [Serializable]
    public class ImportStartedEvent : ServiceEvent
    {
        #region Properties

        /// <summary>
        /// Full path and file name to the import file.
        /// </summary>
        public string ImportFile { get; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Event that the <see cref="ImportExportInput"/> has started importing file.
        /// </summary>
        /// <param name="importFile">Full path and filename to the import file.</param>
        public ImportStartedEvent(string importFile)
        {
            // ImportFile is get-only, so this is the only place it is set.
            ImportFile = importFile;
        }

        #endregion Constructors
    }
}
