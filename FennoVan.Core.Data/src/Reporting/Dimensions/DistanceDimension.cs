using System;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Reporting.Dimensions
{
    /// <summary>
    ///     Represents the distance between two objects.
    /// </summary>
    [Serializable]
    public class DistanceDimension : Dimension
    {
        /// <summary>
        ///     The distance between the two objects.
        /// </summary>
        public double Distance { get; set; }

        /// <summary>
        ///     The length of the lines leading to the objects.
        /// </summary>
        public double LeaderLineLength { get; set; }

        /// <summary>
        ///     Item 1.
        /// </summary>
        public BfKey Reference1 { get; set; }

        /// <summary>
        ///     Item 2.
        /// </summary>
        public BfKey Reference2 { get; set; }

        /// <summary>
        ///     Accepts the <paramref name="visitor" /> and calls its corresponding Visit(x) method. It basically triggers the
        ///     double dispatch of this visitor.
        /// </summary>
        /// <typeparam name="TResult">The generic type to be returned by the visitor.</typeparam>
        /// <param name="visitor">The visitor to accept.</param>
        /// <returns>The returned value of the visitor's visit method.</returns>
        public override TResult Accept<TResult>(IDimensionVisitor<TResult> visitor)
        {
            // The static type of this selects the DistanceDimension overload of the visitor.
            // Moving this into the base class would lose the dispatch.
            return visitor.Visit(this);
        }
    }
}
