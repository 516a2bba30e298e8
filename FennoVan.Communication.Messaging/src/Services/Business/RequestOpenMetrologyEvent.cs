/*
 * Requests opening a metrology application at a given path, which is fixed at construction;
 * ActOnItemId is null.
 */
using System;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestOpenMetrologyEvent : BusinessEvent
    {
        [JsonConstructor]
        public RequestOpenMetrologyEvent(string metrologyAppPath) : base(null)
        {
            MetrologyAppPath = metrologyAppPath;
        }

        public string MetrologyAppPath { get; }
    }
}
