using System;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Core.Data.Primitives;
using LanreFen.A2M.API.Interfaces;

namespace LanreFen.A2M.API.Model.Primitives
{
    /// <summary>
    /// Base of the shapes a feature holds as its nominal or actual; IsActual travels as the
    /// exchanged Primitive's Type (Actual or Nominal).
    /// </summary>
    [Serializable]
    public abstract class MetrologyPrimitive : MetrologyVisualItem
    {
        protected MetrologyPrimitive(Guid id)
            : base(id)
        {
        }

        protected MetrologyPrimitive()
        {
        }

        internal MetrologyPrimitive(global::FennoVan.Core.Data.Item item, IMetrologyConverter converter, IPublisher publisher)
            : base(item, converter, publisher)
        {
            if (item is Primitive primitive)
                IsActual = primitive.Type == PrimitiveType.Actual;
        }

        /// <summary>
        /// Set by the owning feature: SetActual makes it true, SetNominal false.
        /// </summary>
        public bool IsActual { get; internal set; }

        internal override void Map(global::FennoVan.Core.Data.Item item)
        {
            base.Map(item);

            if (item is Primitive primitive)
                primitive.Type = IsActual ? PrimitiveType.Actual : PrimitiveType.Nominal;
        }
    }
}
