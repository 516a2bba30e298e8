using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;
using System;

namespace FennoVan.Communication.Messaging.Services.Business
{
    /// <summary>
    /// Requests that an item of DataType be added to the list named ListName on the given item.
    /// </summary>
    [Serializable]
    public class RequestAddItemToListEvent : BusinessEvent
    {
        #region Properties

        /// <summary>
        /// Type for the items to be added to the list.
        /// </summary>
        public Type DataType { get; set; }

        /// <summary>
        /// Name of the list to add to.
        /// </summary>
        public string ListName { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Event for requesting an item to be added to the list in a given item.
        /// </summary>
        /// <param name="actOnItemId">Item to act on.</param>
        /// <param name="listName">Name of the list to add to.</param>
        /// <param name="dataType">Type of the items to add to the list.</param>
        [JsonConstructor]
        public RequestAddItemToListEvent(BfKey actOnItemId, string listName, Type dataType) : base(actOnItemId)
        {
            DataType = dataType;
            ListName = listName;
        }

        #endregion Constructors
    }
}
