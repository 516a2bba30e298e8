using System;
using FennoVan.Core.Data.Interfaces;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Primitives
{
    /// <summary>
    ///     Represents the structure to hold the coordinates of a vertex in 3D space.
    /// </summary>
    [Serializable]
    public class HemPoint : Vertex
    {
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
    }
}
