/*
 * Requests a reset of attach-frame generation; it carries no data.
 */
using System;

namespace FennoVan.Communication.Messaging.Services.AttachFrameGeneration
{
    [Serializable]
    public class AttachFrameGenerationResetEvent : ServiceEvent
    {
    }
}
