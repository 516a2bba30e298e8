/*
 * Service event wrapping a data-layer ListChangedEvent so that list changes can be passed on as a
 * service event.
 */
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Communication.Messaging.Services.Model
{
    public class VmListChangedEvent : ServiceEvent
    {
        public ListChangedEvent DataEvent { get; set; }

        public VmListChangedEvent(ListChangedEvent dataEvent)
        {
            DataEvent = dataEvent;
        }
    }
}
