/*
 * Requests constructing a feature from two existing features by the chosen construction mode;
 * ActOnItemId is null and the inputs travel as Feature1 and Feature2.
 */
using FennoVan.Communication.Messaging.Services.Business;
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using System;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestConstructDependentFeatureEvent : BusinessEvent
    {
        /// <summary>
        /// Newtonsoft matches JSON properties to these parameter names when restoring the event.
        /// </summary>
        [JsonConstructor]
        public RequestConstructDependentFeatureEvent(BfKey feature1, BfKey feature2, ConstructionMode constructionMode)
        : base(null)
        {
            Feature1 = feature1;
            Feature2 = feature2;
            ConstructionMode = constructionMode;
        }

        public BfKey Feature1 { get; set; }
        public BfKey Feature2 { get; set; }
        public ConstructionMode ConstructionMode { get; set; }
    }
}
