using System;
using FennoVan.Core.Data.Interfaces;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Primitives
{
    /// <summary>
    ///     Use this class to represent a cylinder primitive.
    /// </summary>
    [Serializable]
    public class Cylinder : Line
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="Cylinder" /> class.
        /// </summary>
        public Cylinder() => VisibilityStyle = VisibilityStyle.SolidLine;

        /// <summary>
        ///     Gets or sets the radius of the cylinder.
        /// </summary>
        /// <value>The radius of the cylinder.</value>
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
            // Length is inherited from Line and the radius is not printed, so cylinders of equal
            // length print the same text.
            return $"Cylinder with Length:{Length}";
        }
    }
}
