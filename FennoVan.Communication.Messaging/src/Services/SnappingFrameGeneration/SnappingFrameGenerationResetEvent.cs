/*
 * A service event without data; its type alone is the whole signal.
 */
using System;
using FennoVan.Communication.Interfaces;

namespace FennoVan.Communication.Messaging.Services.SnappingFrameGeneration
{
    [System.Serializable]
    public class SnappingFrameGenerationResetEvent
        : ServiceEvent
    {
    }
}
