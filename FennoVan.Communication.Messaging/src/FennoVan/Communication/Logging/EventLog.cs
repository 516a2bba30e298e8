/*
 * Serializable list of events, the form in which a loaded event log is returned. The second
 * constructor copies the given list.
 */
using System;
using System.Collections.Generic;
using FennoVan.Communication.Messaging;

namespace FennoVan.Communication.Logging
{
    [Serializable]
    public class EventLog : List<Event>
    {
        public EventLog()
        {
            
        }

        public EventLog(List<Event> events):base(events)
        {
            
        }
    }
}
