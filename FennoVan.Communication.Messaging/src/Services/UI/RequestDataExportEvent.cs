/*
 * A service event listing the item keys to export data from, along with the target file name. The
 * constructor stores the caller's list instance itself rather than a copy.
 */
using System.Collections.Generic;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Communication.Messaging.Services.UI
{
    public class RequestDataExportEvent
        : ServiceEvent
    {
        public RequestDataExportEvent(List<BfKey> itemsToExportDataFrom, string fileName)
        {
            FileName = fileName;
            ItemsToExportDataFrom = itemsToExportDataFrom;
        }


        public string FileName { get; set; }


        public List<BfKey> ItemsToExportDataFrom { get; set; }
    }
}
