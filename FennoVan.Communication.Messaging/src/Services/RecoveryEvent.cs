/*
 * A service event naming a project to recover. Its ToString repeats the base format and leaves out
 * the project name.
 */
using FennoVan.Communication.Interfaces;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services
{
[System.Serializable]
public class RecoveryEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public RecoveryEvent (string projectToRecover)
    {
        ProjectToRecover = projectToRecover;
    }

        /// <summary>
        /// The cast binds the call to the ServiceEvent-typed Visit overload, so visitors handle
        /// this like a plain service event.
        /// </summary>
        public override void Accept(IServiceEventVisitor visitor)
        {
            visitor.Visit((ServiceEvent)this);
        }

        public override string ToString ()
    {
        return "[SERVICEEVENT]:\t\"" + this.GetType().Name + "\"";
    }


        public string ProjectToRecover { get; }
    }
}
