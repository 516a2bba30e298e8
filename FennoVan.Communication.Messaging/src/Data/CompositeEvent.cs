/*
 * Bundles several events into one data-channel event so they travel as a single message. Its
 * ToString lists the bundled events one per line.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class CompositeEvent : DataChannelEvent
    {
        [JsonConstructor]
        public CompositeEvent(IEnumerable<Event> events)
        {
            this.Events = events;
        }

        [JsonProperty]
        public IEnumerable<Event> Events { get; }

        public override string ToString()
        {
            // Appends each event's ToString followed by a newline, so an empty Events gives an
            // empty string. Events must not be null, or the foreach throws.
            string eventString=string.Empty;

            foreach (Event actionEvent in Events)
            {
                eventString+=actionEvent + Environment.NewLine;
            }
            return eventString;
        }
    }
}
