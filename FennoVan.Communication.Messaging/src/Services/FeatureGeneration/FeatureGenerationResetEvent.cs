/*
 * Service event with no payload; its arrival alone signals a feature generation reset.
 */
using System;

namespace FennoVan.Communication.Messaging.Services.FeatureGeneration
{
    [Serializable]
    public class FeatureGenerationResetEvent : ServiceEvent
    {
        public FeatureGenerationResetEvent() { }
    }
}
