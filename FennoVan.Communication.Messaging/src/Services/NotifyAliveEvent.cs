/*
 * Serializable service event with no data; the type alone carries the message.
 */
using System;

namespace FennoVan.Communication.Messaging.Services
{
    [Serializable]
    public class NotifyAliveEvent : ServiceEvent
    {
    }
}
