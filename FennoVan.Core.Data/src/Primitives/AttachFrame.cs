using System;

namespace FennoVan.Core.Data.Primitives
{
    /// <summary>
    ///     <para>
    ///         This <see cref="Frame" /> is the base frame of all <see cref="Frame" />s used to attach a
    ///         <see cref="VisualItem" /> to its parent including its <see cref="VisualItem" />
    ///         based on its <see cref="AttachMode" />.
    ///     </para>
    /// </summary>
    [Serializable]
    public class AttachFrame : Frame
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

        /// <summary>
        ///     Gets or sets the <see cref="AttachMode" /> to be used as Adapter, Tool or DynamicModel.
        /// </summary>
        public AttachMode Mode { get; set; } = AttachMode.Adapter | AttachMode.Tool;
    }
}
