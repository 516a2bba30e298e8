/*
 * Service event with no payload; its type alone signals that the repository changed.
 */
namespace FennoVan.Communication.Messaging.Services.Model
{
    /// <seealso cref="FennoVan.Communication.Messaging.Services.ServiceEvent" />
    public class RepositoryChangedEvent : ServiceEvent
    {
        public RepositoryChangedEvent()
        {
        }
    }
}
