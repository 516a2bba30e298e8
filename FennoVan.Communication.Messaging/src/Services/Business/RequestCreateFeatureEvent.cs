/*
 * Requests creating a feature of a given type, by default with CreateNominal set to true, either
 * for a part or without one.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestCreateFeatureEvent : BusinessEvent
    {
        /// <summary>
        /// ActOnItemId is null in both overloads; the part travels as PartId.
        /// </summary>
        [JsonConstructor]
        public RequestCreateFeatureEvent(BfKey partId, Type dataType, bool createNominal = true)
            : base(null)
        {
            CreateNominal = createNominal;
            DataType = dataType;
            PartId = partId;
        }

        /// <summary>
        /// This overload leaves PartId null; the overload marked for Newtonsoft sets it.
        /// </summary>
        public RequestCreateFeatureEvent(Type dataType, bool createNominal = true)
            : base(null)
        {
            CreateNominal = createNominal;
            DataType = dataType;
        }

        public bool CreateNominal
        {
            get;
            set;
        }

        public Type DataType
        {
            get;
            set;
        }

        public BfKey PartId
        {
            get;
            set;
        }
    }
}
