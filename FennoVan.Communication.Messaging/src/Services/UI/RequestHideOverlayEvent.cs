/*
 * A data-free service event; its type alone conveys the request.
 */
using FennoVan.Communication.Interfaces;

namespace FennoVan.Communication.Messaging.Services.UI
{
[System.Serializable]
public class RequestHideOverlayEvent
    : ServiceEvent
{
}
}
