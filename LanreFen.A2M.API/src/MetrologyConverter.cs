/*
 * Turns bus data items into local metrology model objects. The type mapper finds the model type
 * for the data item's runtime type, and reflection finds its constructor taking (Item,
 * IMetrologyConverter, IPublisher). The new object is then recorded in the id map handed in at
 * construction.
 */
using System;
using System.Collections.Generic;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Core.Data;
using Common.Logging;
using LanreFen.A2M.API.Interfaces;
using LanreFen.A2M.API.Model;
using LanreFen.FennoVan.Core.Conversion;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Framework;

namespace LanreFen.A2M.API
{
    public class MetrologyConverter : IMetrologyConverter
    {
        private readonly TypeMapper _typeMapper;
        private readonly ILog _log;
        private readonly IPublisher _publisher;
        private readonly Dictionary<BfKey, MetrologyItem> _bf2Metrology;

        public MetrologyConverter(ILog log, IPublisher publisher, Dictionary<BfKey, MetrologyItem> bf2Metrology)
        {
            _log = log;
            _publisher = publisher;
            // The mapping is built from the assembly that defines MetrologyItem.
            _typeMapper = new TypeMapper(typeof(MetrologyItem).Assembly);
            _bf2Metrology = bf2Metrology;
        }

        public bool TryConvert(Item dataItem, out MetrologyItem metrologyItem)
        {
            metrologyItem = null;
            if (!_typeMapper.TryGetLocalModelType(dataItem.GetType(), out var modelType))
            {
                return false;
            }
            if (!ReflectionHelper.TryGetConstructor(
                modelType, out var ctor,
                typeof(Item), typeof(IMetrologyConverter), typeof(IPublisher)))
            {
                // A mapped type without that constructor is treated as an error rather than as a
                // failed conversion.
                throw new ArgumentException("CTor not available");
            }

            metrologyItem = (MetrologyItem)ctor.Invoke(new object[] { dataItem, this, _publisher });
            // The item is registered under the data item's Id unless its own Id is already a key,
            // in which case the existing mapping is kept; true is returned either way.
            if (!_bf2Metrology.ContainsKey(metrologyItem.Id))
            {
                _bf2Metrology[dataItem.Id] = metrologyItem;
            }
            return true;
        }
    }
}
