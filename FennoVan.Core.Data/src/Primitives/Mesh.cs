using System;
using System.Collections.Generic;
using System.Linq;
using FennoVan.Core.Data.Interfaces;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Primitives
{
    /// <summary>
    ///     Use this class to represent a mesh defined by a list of points and a list of indices.
    /// </summary>
    [Serializable]
    public class Mesh : Primitive
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="Mesh" /> class.
        /// </summary>
        public Mesh() => VisibilityStyle = VisibilityStyle.SolidEdge;

        /// <summary>
        ///     Gets or sets the list of points defining the mesh.
        /// </summary>
        /// <value>
        ///     The list of points defining the mesh.
        /// </value>
        public List<Point> Points { get; set; }

        /// <summary>
        ///     Gets or sets the indices defining the model triangles.
        /// </summary>
        /// <value>
        ///     The indices defining the model triangles.
        /// </value>
        public List<int> FaceIndices { get; set; }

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
        public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor) =>
                primitiveVisitor.Visit(this);

        /// <summary>
        ///     Clones this instance.
        /// </summary>
        /// <returns>A clone of this instance.</returns>
        public override Item Clone()
        {
            // base.Clone supplies the copy of all other members; the points and indices are
            // rebuilt below.
            var clone = (Mesh)base.Clone();
            // The vertices are cloned one by one so the clone's geometry can change without
            // affecting this mesh. A null list throws here.
            clone.Points = Points.Select(center => center.Clone()).ToList();
            // ToList gives the clone its own index list. The ints are values, so no deeper copy is
            // needed. A null FaceIndices throws here.
            clone.FaceIndices = FaceIndices.ToList();
            // Indices refer to positions in Points, so both lists must be copied in the same order
            // to stay consistent.
            return clone;
        }
    }
}
