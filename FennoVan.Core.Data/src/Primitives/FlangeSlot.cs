using System;
using FennoVan.Core.Data;

namespace FennoVan.Core.Data.Primitives
{
    /// <summary>
    ///     Represents slot that is part of a CAD flange
    /// </summary>
    [Serializable]
    public class FlangeSlot : Slot
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="FlangeSlot" /> class.
        /// </summary>
        public FlangeSlot()
        {
            // The constructor overrides the style chosen by the Slot constructor, which runs
            // before this body, so a flange slot starts as EdgeLine.
            VisibilityStyle = VisibilityStyle.EdgeLine;
        }

        /// <summary>
        ///     Gets or sets the height of the flange slot
        /// </summary>
        public double FlangeHeight { get; set; }

        /// <summary>
        ///     Gets or sets the height of the shaft
        /// </summary>
        public double ShaftHeight { get; set; }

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
