using System;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Reporting.Dimensions
{
    /// <summary>
    ///     <para>
    ///         This is a <see cref="Dimension" /> that can be attached to two <see cref="Primitive" />s and their offset to
    ///         show the distance between two points.
    ///     </para>
    /// </summary>
    [Serializable]
    public class FreePointDimension : Dimension
    {
        /// <summary>
        ///     Gets or sets the X1, Y1 and Z1 to show the distance vector on the two <see cref="Primitive" />s.
        /// </summary>
        public Vector Distance { get; set; }

        /// <summary>
        ///     Gets or sets the <see cref="Primitive" />
        /// </summary>
        public BfKey Reference1 { get; set; }

        /// <summary>
        ///     Gets or sets the offset of the <see cref="Primitive" />
        /// </summary>
        public Transform Offset1 { get; set; }

        /// <summary>
        ///     Gets or sets the <see cref="Primitive" />
        /// </summary>
        public BfKey Reference2 { get; set; }

        /// <summary>
        ///     Gets or sets the offset of the <see cref="Primitive" />
        /// </summary>
        public Transform Offset2 { get; set; }

        /// <summary>
        ///     Accepts the <paramref name="visitor" /> and calls its corresponding Visit(x) method. It basically triggers the
        ///     double dispatch of this visitor.
        /// </summary>
        /// <typeparam name="TResult">The generic type to be returned by the visitor.</typeparam>
        /// <param name="visitor">The visitor to accept.</param>
        /// <returns>The returned value of the visitor's visit method.</returns>
        public override TResult Accept<TResult>(IDimensionVisitor<TResult> visitor)
        {
            // The static type of this selects the FreePointDimension overload. Offsets and the
            // distance vector are left for the visitor to read; this method does not check them.
            return visitor.Visit(this);
        }
    }
}
