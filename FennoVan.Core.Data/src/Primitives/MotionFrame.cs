using System;

namespace FennoVan.Core.Data.Primitives
{
    /// <summary>
    ///     <para>
    ///         This <see cref="Frame" /> is the base frame of all <see cref="Frame" />s used to show a
    ///         <see cref="VisualItem" /> trajectory as a <see cref="PolyLine" />.
    ///     </para>
    /// </summary>
    [Serializable]
    public class MotionFrame : PolyLine
    {
        /// <summary>
        ///     <para>Initializes a new instance of the <see cref="MotionFrame" /> class.</para>
        /// </summary>
        public MotionFrame()
        {
            // The style set by PolyLine is overridden here, which makes a trajectory draw as an
            // edge line.
            VisibilityStyle = VisibilityStyle.EdgeLine;
        }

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
