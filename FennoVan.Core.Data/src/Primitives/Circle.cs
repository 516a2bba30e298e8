using System;
using FennoVan.Core.Data.Interfaces;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Primitives
{
    /// <summary>
    ///     This class is Use this class to represent a circle primitive.
    /// </summary>
    [Serializable]
    public class Circle : Primitive, IPlanarPrimitive, IAxisPrimitive, IPointPrimitive
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="Circle" /> class.
        /// </summary>
        public Circle() => VisibilityStyle = VisibilityStyle.EdgeLine;

        /// <summary>
        ///     Gets or sets the radius of the circle.
        /// </summary>
        /// <value>The radius of the circle.</value>
        public double Radius { get; set; }

        /// <summary>
        ///     Accepts a visitor that determines how to process this implementation of Primitive
        ///     using double dispatching.
        /// </summary>
        /// <typeparam name="TResult">
        ///     The type of the result that the visitor will produce when it visits this
        ///     implementation of Primitive.
        /// </typeparam>
        /// <param name="primitiveVisitor">The visitor that will determine how to process this implementation of Primitive.</param>
        /// <returns>The result produced by the visitor when processing this implementation of Primitive.</returns>
        public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor) =>
                primitiveVisitor.Visit(this);

        /// <summary>
        ///     Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        ///     A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Only the radius is shown, so circles with equal radii print the same text.
            return $"Circle with Radius:{Radius}";
        }
    }
}
