/*
 * The base class of the service events. Its default Accept overloads hand the event to either
 * visitor kind typed as ServiceEvent, and subclasses override them to reach more specific
 * overloads. ToString prints a tag with the runtime type name.
 */
using FennoVan.Communication.Interfaces;

namespace FennoVan.Communication.Messaging.Services
{
[System.Serializable]
public class ServiceEvent : Event
{
    public virtual void Accept(IServiceEventVisitor visitor)
        {
            visitor.Visit(this);
        }

        public virtual void Accept(IWatchdogServiceEventVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override string ToString ()
    {
        return "[SERVICEEVENT]:\t\"" + this.GetType().Name + "\"";
    }
    }
}
