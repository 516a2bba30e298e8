/*
 * Requests exporting an item's graphics to a named file of a given type; both values are get-only,
 * so they cannot change after construction.
 */
using FennoVan.Core.Data.Cell;
using FennoVan.Core.Data.Tools;
using LanreFen.FennoVan.Core.Data;
using System;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestExportGraphicsFile : BusinessEvent
    {
        public RequestExportGraphicsFile(BfKey id, string fileName, GraphicsFileType fileType) 
            : base(id)
        {
            FileName = fileName;
            FileType = fileType;
        }

        public GraphicsFileType FileType
        {
            get;
        }

        public string FileName
        {
            get;
        }
    }
}
