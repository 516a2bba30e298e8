/*
 * A service event with a read-only process id and a settable Args string. Only the watchdog Accept
 * is overridden, so an IServiceEventVisitor still receives it through the base Accept, where the
 * argument is typed ServiceEvent.
 */
using FennoVan.Communication.Interfaces;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services
{
[System.Serializable]
public class InitializeEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public InitializeEvent (int processId)
    {
        ProcessId = processId;
    }

        public string Args { get; set; }


        public int ProcessId { get; }

        public override void Accept(IWatchdogServiceEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
