using System;
using FennoVan.Core.Data.Interfaces;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Primitives
{
    /// <summary>
    ///     This class is used to represent a cone primitive.
    /// </summary>
    [Serializable]
    public class Cone : Line
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="Cone" /> class.
        /// </summary>
        public Cone() => VisibilityStyle = VisibilityStyle.SolidLine;

        /// <summary>
        ///     Gets or sets the radius of the TopRadius.
        /// </summary>
        /// <value>The radius of the TopRadius.</value>
        public double TopRadius { get; set; }

        /// <summary>
        ///     Gets or sets the radius of the BottomRadius.
        /// </summary>
        /// <value>The radius of the BottomRadius.</value>
        public double BottomRadius { get; set; }

        /// <summary>
        ///     Gets or sets the angle inside.
        /// </summary>
        /// <value>The angle inside.</value>
        public double AngleInside { get; set; }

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
            // Length is inherited from Line. Radii and angle are not printed, so cones of equal
            // length print the same text.
            return $"Cone with Length:{Length}";
        }
    }
}
