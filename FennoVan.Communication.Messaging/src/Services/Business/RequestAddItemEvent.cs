/*
 * Requests adding an item of a given type, optionally under an existing item; IsVirtualTip
 * defaults to false and is set only through its setter.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestAddItemEvent : BusinessEvent
    {
        [JsonConstructor]
        public RequestAddItemEvent(BfKey actOnItemId, Type dataType) : base(actOnItemId)
        {
            DataType = dataType;
        }

        /// <summary>
        /// Without a target item, ActOnItemId is null.
        /// </summary>
        public RequestAddItemEvent(Type dataType) : base(null)
        {
            DataType = dataType;
        }

        public Type DataType
        {
            get;
            set;
        }

        public bool IsVirtualTip
        {
            get;
            set;
        }
    }
}
