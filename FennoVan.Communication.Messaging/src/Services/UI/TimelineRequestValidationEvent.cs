/*
 * A field-free service event, identified by its type alone.
 */
using System;
using FennoVan.Communication.Interfaces;

namespace FennoVan.Communication.Messaging.Services.UI{
[System.Serializable]
public class TimelineRequestValidationEvent
    : ServiceEvent
{
}
}
