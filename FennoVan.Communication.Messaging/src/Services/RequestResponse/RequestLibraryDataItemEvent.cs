/*
 * Request for a library data item by key, sent with a name, a category and an image; a new Guid
 * serves as its ResponseId.
 */
using System;
using System.Drawing;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Library;
using Newtonsoft.Json;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Communication.Messaging.Services.RequestResponse
{
    [System.Serializable]
    public class RequestLibraryDataItemEvent : RequestResponseEvent
    {
        [JsonConstructor]
        public RequestLibraryDataItemEvent(BfKey itemId, string name, LibraryCategory libraryCategory, Bitmap image)
            : base(Guid.NewGuid())
        {
            ItemId = itemId;
            Image = image;
            Category = libraryCategory;
            Name = name;
        }

        public BfKey ItemId { get; set; }

        public Item Item { get; set; }

        public Bitmap Image { get; set; }

        /// <summary>
        /// The constructor does not set Type or FileName, so they stay at their defaults until
        /// assigned.
        /// </summary>
        public DataType Type { get; set; }

        public LibraryCategory Category { get; set; }

        public string FileName { get; set; }

        public string Name { get; set; }
    }
}
