/*
 * A Vertex subtype that differs only in its default name; both constructors hand all work to
 * Vertex.
 */
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data.Primitives;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Primitives
{
    [AllowNonUniqueName]
    [TypeMapping(typeof(Core.Data.Primitives.EdgePoint))]
    public class EdgePoint : Vertex
    {
        #region ctor
        internal EdgePoint(IModelManager modelManager)
            : base(modelManager)
        {

        }

        /// <summary>
        /// Adds nothing to loading, so every stored value comes from the Vertex constructor.
        /// </summary>
        internal EdgePoint(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }
        #endregion

        #region properties
        public override string DefaultName => "Edge Point";
        #endregion
    }
}
