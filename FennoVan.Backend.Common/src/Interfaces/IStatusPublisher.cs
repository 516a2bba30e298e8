/*
 * Single entry point for sending a StatusObject out as a notification.
 */
using LanreFen.FennoVan.Core.StatusObjects;

namespace FennoVan.Backend.Common.Interfaces
{
    public interface IStatusPublisher
    {
        void Notify(StatusObject status);
    }
}
