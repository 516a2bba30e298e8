/*
 * A service event carrying an IApplicationMode in a settable property.
 */
using FennoVan.Communication.Interfaces;

namespace FennoVan.Communication.Messaging.Services.UI
{
public class AppModeChangedEvent
    : ServiceEvent
{
    public IApplicationMode ApplicationMode { get; set; }
    }
}
