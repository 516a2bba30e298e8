using LanreFen.FennoVan.Core.ImportExport;
using System;

namespace FennoVan.Communication.Messaging.Services.ImportExport
{
    /// <summary>
    /// Event that the <see cref="ImportExportInput"/> is set to a specific <see cref="ImportFormat"/>.
    /// </summary>
    /// <seealso cref="ServiceEvent" />
    [Serializable]
    public class ImportFormatChangedEvent : ServiceEvent
    {
        #region Properties

        /// <summary>
        /// The Import format of the current file.
        /// </summary>
        public ImportFormat ImportFormat { get; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="importFormat">The import format of the file.</param>
        public ImportFormatChangedEvent(ImportFormat importFormat)
        {
            // ImportFormat is get-only, so this is the only place it is set.
            ImportFormat = importFormat;
        }

        #endregion Constructors
    }
}
