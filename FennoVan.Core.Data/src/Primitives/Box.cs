using System;

namespace FennoVan.Core.Data.Primitives
{
    /// <summary>
    ///     <para>This class is used to represent a Cube primitive.</para>
    /// </summary>
    [Serializable]
    public class Box : Primitive
    {
        /// <summary>
        ///     <para>Initializes a new instance of the <see cref="Box" /> class.</para>
        /// </summary>
        public Box() => VisibilityStyle = VisibilityStyle.SolidLine;

        /// <summary>
        ///     <para>Gets or sets the width of the cube.</para>
        /// </summary>
        public virtual double Width { get; set; }

        /// <summary>
        ///     <para>Gets or sets the length of the cube.</para>
        /// </summary>
        public virtual double Length { get; set; }

        /// <summary>
        ///     <para>Gets or sets the height of the cube.</para>
        /// </summary>
        public virtual double Height { get; set; }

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
