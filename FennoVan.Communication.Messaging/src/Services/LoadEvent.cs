/*
 * A service event naming a file and a process id, both fixed at construction. Newtonsoft.Json
 * restores them through the annotated constructor by matching the parameter names. It overrides
 * both Accept overloads for typed visitor dispatch.
 */
using System;
using FennoVan.Communication.Interfaces;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services
{
[System.Serializable]
public class LoadEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public LoadEvent (string fileName, int processId)
    {
        FileName = fileName;
        ProcessId = processId;
    }

    [Newtonsoft.Json.JsonProperty]
        public string FileName { get; }

        public int ProcessId { get; }

        public override void Accept(IServiceEventVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override void Accept(IWatchdogServiceEventVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Example: with FileName a.prj and ProcessId 7, the output is [SERVICEEVENT]:, a tab,
        /// "LoadEvent", a tab, then File: "a.prj, ProcessId: 7". GetType().Name reports the runtime
        /// type.
        /// </summary>
        public override string ToString ()
    {
        return string.Format("[SERVICEEVENT]:\t\"{0}\"\t File: \"{1}, ProcessId: {2}\"", this.GetType().Name,
                             this.FileName, this.ProcessId);
    }
    }
}
