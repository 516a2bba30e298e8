/*
 * A payload-free service event that overrides both Accept overloads, passing itself typed as
 * CleanUpEvent so overload resolution can pick a type-specific Visit.
 */
using FennoVan.Communication.Interfaces;

namespace FennoVan.Communication.Messaging.Services
{
[System.Serializable]
public class CleanUpEvent
    : ServiceEvent
{
    public override void Accept(IServiceEventVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override void Accept(IWatchdogServiceEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
