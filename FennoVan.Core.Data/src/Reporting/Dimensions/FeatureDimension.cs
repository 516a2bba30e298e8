using System;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Reporting.Dimensions
{
    /// <summary>
    ///     Measurement to display the Id of a feature from CAD. It does not work with free points.
    /// </summary>
    [Serializable]
    public class FeatureDimension : Dimension
    {
        /// <summary>
        /// The feature from CAD. This must be either line or face.
        /// </summary>
        public BfKey Feature { get; set; }

        /// <summary>
        /// This is the position of where the dimension was placed on in relation to the item.
        /// </summary>
        public Vector2D ScreenLocation { get; set; }

        /// <summary>
        ///     This method is to Visit this <see cref="Dimension" /> by the <see cref="IDimensionVisitor{TResult}" />;
        /// </summary>
        /// <typeparam name="TResult">The type of return from the Visit(x) method.</typeparam>
        /// <param name="visitor">The dimension visitor that will visit this Dimension.</param>
        /// <returns>If everything goes fine, the visitor will return TResult.</returns>
        public override TResult Accept<TResult>(IDimensionVisitor<TResult> visitor)
        {
            // The static type of this selects the FeatureDimension overload of the visitor. Moving
            // this into the base class would lose the dispatch.
            return visitor.Visit(this);
        }
    }
}
