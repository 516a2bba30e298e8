/*
 * A Vertex subtype reported as the HemPoint geometry, whose visitor call goes to the HemPoint
 * overload. Newly created hem points start with size 5.
 */
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data.Features;
using FennoVan.Core.Data.Primitives;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Primitives
{
    [AllowNonUniqueName]
    [TypeMapping(typeof(Core.Data.Primitives.HemPoint))]
    public class HemPoint : Vertex
    {
        #region ctor
        internal HemPoint(IModelManager modelManager)
            : base(modelManager)
        {
            // Only the fresh constructor sets size 5; the loading constructor leaves Size to
            // Vertex.
            Size = 5;
        }

        internal HemPoint(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }
        #endregion

        #region properties
        public override string DefaultName => "Hem Point";

        public override GeometryType GeometryType => GeometryType.HemPoint;
        #endregion

        /// <summary>
        /// Returns whatever the visitor's HemPoint overload produces.
        /// </summary>
        public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
        {
            return primitiveVisitor.Visit(this);
        }
    }
}
