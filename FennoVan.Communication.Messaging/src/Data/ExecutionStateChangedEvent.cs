/*
 * Carries an item's new TaskState for execution tracking. Every instance is non-undoable, because
 * the constructor overwrites the true passed to the base.
 */
using System;
using FennoVan.Communication.Interfaces;
using FennoVan.Core.Data.Programs.Commands;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class ExecutionStateChangedEvent : DataEvent
    {
        [JsonConstructor]
        public ExecutionStateChangedEvent(BfKey itemId, TaskState state) : base(itemId, isUndoable: true)
        {
            this.State = state;
            this.IsUndoable = false;
        }

        /// <summary>
        /// Only the current state is carried; there is no previous value to go back to.
        /// </summary>
        [JsonProperty]
        public TaskState State { get; }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
