/*
 * A service event carrying a process id that is fixed at construction. It overrides both Accept
 * overloads so that either visitor kind receives it typed as ExitEvent.
 */
using FennoVan.Communication.Interfaces;

namespace FennoVan.Communication.Messaging.Services
{
[System.Serializable]
public class ExitEvent
    : ServiceEvent
{
    public ExitEvent (int processId)
    {
        ProcessId = processId;
    }


        public int ProcessId { get; }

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
