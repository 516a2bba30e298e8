/*
 * Records a range added to a named list of the owner, as either Points or Transforms. Each
 * constructor fills one of the two properties and leaves the other null.
 */
using System;
using System.Collections.Generic;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class PointRangeAddedEvent : ListChangedEvent
    {
        /// <summary>
        /// Deserialization goes through this Point constructor, because it carries the
        /// JsonConstructor attribute.
        /// </summary>
        [JsonConstructor]
        public PointRangeAddedEvent(BfKey parentItemId, string listName, IEnumerable<Point> items, bool isUndoable = true) : base(parentItemId, listName)
        {
            this.Items = items;
            this.IsUndoable = isUndoable;
        }

        /// <summary>
        /// C# picks this overload when the argument's element type is Transform. A
        /// List&lt;Point&gt; and a List&lt;Transform&gt; therefore build events with different
        /// properties filled.
        /// </summary>
        public PointRangeAddedEvent(BfKey parentItemId, string listName, IEnumerable<Transform> items, bool isUndoable = true) : base(parentItemId, listName)
        {
            this.Transforms = items;
            this.IsUndoable = isUndoable;
        }

        [JsonProperty]
        public IEnumerable<Point> Items { get; set; }

        [JsonProperty]
        public IEnumerable<Transform> Transforms { get; set; }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
