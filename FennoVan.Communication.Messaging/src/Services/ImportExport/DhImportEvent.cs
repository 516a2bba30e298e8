using FennoVan.Core.Data.Machines.DhTables;
using System;

namespace FennoVan.Communication.Messaging.Services.ImportExport
{
    /// <summary>
    /// An instance to be used to pass a <see cref="DhTable"/> instance
    /// between processes.
    /// </summary>
    /// <seealso cref="ServiceEvent" />
    [Serializable]
    public class DhImportEvent : ServiceEvent
    {
        /// <summary>
        /// Gets the <see cref="DhTable"/> instance.
        /// </summary>
        public DhTable Table { get; }

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="dhTable"></param>
        public DhImportEvent(DhTable dhTable)
        {
            // The table is passed as given and can only be read back, since Table has no setter.
            Table = dhTable;
        }
    }
}
