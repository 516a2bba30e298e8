/*
 * A service event carrying a file name fixed at construction. Only the IServiceEventVisitor Accept
 * is overridden, so watchdog visitors still receive it through the base call typed ServiceEvent.
 */
using System;
using FennoVan.Communication.Interfaces;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services
{
[System.Serializable]
public class SaveEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public SaveEvent (string fileName)
    {
        FileName = fileName;
    }

    [Newtonsoft.Json.JsonProperty]
        public string FileName { get; }

        public override void Accept(IServiceEventVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Example: with FileName x.prj, the output is [SERVICEEVENT]:, a tab, "SaveEvent", a tab,
        /// then File: "x.prj".
        /// </summary>
        public override string ToString ()
    {
        return "[SERVICEEVENT]:\t\"" + this.GetType().Name + "\"" + "\t File: \"" + this.FileName + "\"";
    }
    }
}
