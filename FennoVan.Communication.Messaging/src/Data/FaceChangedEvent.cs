/*
 * Carries a reflector flag and a list of LED flags for one item. It passes isUndoable false to the
 * base and never sets it again.
 */
using System;
using System.Collections.Generic;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class FaceChangedEvent : DataEvent
    {
        [JsonConstructor]
        public FaceChangedEvent(BfKey itemId, bool reflectorState, List<bool> ledStates)
            : base(itemId, isUndoable: false)
        {
            this.ReflectorState = reflectorState;
            this.LedStates = ledStates;
        }

        [JsonProperty]
        public bool ReflectorState { get; }

        /// <summary>
        /// The list reference is kept as given, so changes the caller makes to that list afterwards
        /// also show in this event.
        /// </summary>
        [JsonProperty]
        public List<bool> LedStates { get; }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
