using System;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Reporting.Dimensions
{
    /// <summary>
    ///     Represents the angle between two items.
    /// </summary>
    [Serializable]
    public class AngleDimension : Dimension
    {
        /// <summary>
        ///     The angle between the two items.
        /// </summary>
        public double Angle { get; set; }

        /// <summary>
        ///     The length of the lines leading to the two objects.
        /// </summary>
        public double LeaderLineLength { get; set; }

        /// <summary>
        ///     The first item.
        /// </summary>
        public BfKey Reference1 { get; set; }

        /// <summary>
        ///     The second item.
        /// </summary>
        public BfKey Reference2 { get; set; }

        /// <summary>
        ///     Accepts the <paramref name="visitor" /> and calls its corresponding Visit(x) method. It basically triggers the
        ///     double dispatch
        ///     of this visitor.
        /// </summary>
        /// <typeparam name="TResult">The generic type to be returned by the visitor.</typeparam>
        /// <param name="visitor">The visitor to accept.</param>
        /// <returns>The returned value of the visitor's visit method.</returns>
        public override TResult Accept<TResult>(IDimensionVisitor<TResult> visitor)
        {
            // The call binds to the Visit overload for AngleDimension at compile time. That is why
            // each subclass repeats this body instead of inheriting it.
            return visitor.Visit(this);
        }
    }
}
