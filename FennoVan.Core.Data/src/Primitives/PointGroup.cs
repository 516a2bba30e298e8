using System;
using System.Collections.Generic;
using System.Linq;
using FennoVan.Core.Data.Interfaces;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Primitives
{
    /// <summary>
    ///     Represents a structure to hold a cloud of 3D points of an object. No edges are available.
    /// </summary>
    [Serializable]
    public class PointGroup : Primitive
    {
        /// <summary>
        ///     Gets or sets list of points.
        /// </summary>
        public List<Transform> Points { get; set; }

        /// <summary>
        ///     <para>The size of cube of a point.</para>
        /// </summary>
        public float Size { get; set; }

        /// <summary>
        ///     The number of the points.
        /// </summary>
        public int PointCount { get; set; }

        /// <summary>
        ///     <para>
        ///         Accepts a visitor that determines how to process this implementation of Primitive
        ///         using double dispatching.
        ///     </para>
        /// </summary>
        /// <typeparam name="TResult">
        ///     <para>
        ///         The type of the result that the visitor will produce when it visits this
        ///         implementation of Primitive.
        ///     </para>
        /// </typeparam>
        /// <param name="primitiveVisitor">
        ///     <para>The visitor that will determine how to process this implementation of Primitive.</para>
        /// </param>
        /// <returns>
        ///     <para>The result produced by the visitor when processing this implementation of Primitive.</para>
        /// </returns>
        public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
        {
            return primitiveVisitor.Visit(this);
        }

        /// <summary>
        ///     Clones this instance
        /// </summary>
        /// <returns>A clone of this instance</returns>
        public override Item Clone()
        {
            // base.Clone supplies the copy of all other members; only the Points list is
            // deep-copied below.
            var clone = (PointGroup)base.Clone();
            // Each transform is cloned, so editing a point in the clone leaves this instance
            // unchanged. A null Points list throws here.
            clone.Points = Points.Select(center => center.Clone()).ToList();
            // PointCount is not recomputed and keeps the value copied by base.Clone.
            return clone;
        }
    }
}
