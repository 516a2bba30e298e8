/*
 * Models a part with two child collections, CAD primitives and features, which every constructor
 * creates so they are never null. Loading from a host Part converts its primitives and features,
 * keeping only those that become MetrologyCadPrimitive and MetrologyFeature. The IsInitialize and
 * SetInitializeInternal overrides pass the state down to both collections. Map writes the part
 * with its CAD primitives and features, each pointed at the part's Id.
 */
using System;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Features;
using FennoVan.Core.Data.Parts;
using FennoVan.Core.Data.Primitives;
using LanreFen.A2M.API.Model;
using LanreFen.A2M.API.Interfaces;
using LanreFen.A2M.API.Model.Primitives;
using Newtonsoft.Json;

namespace LanreFen.A2M.API.Model
{
    [Serializable]
    [LanreFen.FennoVan.Core.Attributes.TypeMapping(typeof(Part))]
    public class MetrologyProject : MetrologyVisualItem
    {
        public MetrologyProject(Guid id) : base(id)
        {
            Cads = new MetrologyCads(MetrologyComponent.Publisher, this);
            Features = new MetrologyFeatures(MetrologyComponent.Publisher, this);
        }

        [JsonConstructor]
        public MetrologyProject()
        {
            Cads = new MetrologyCads(MetrologyComponent.Publisher, this);
            Features = new MetrologyFeatures(MetrologyComponent.Publisher, this);
        }

        public MetrologyFeatures Features { get; }
        public MetrologyCads Cads { get; }
        
        /// <summary>
        /// Assigns the field directly, so the project publishes no created event here;
        /// MetrologyProjects.AddProject publishes it before setting this flag. Features are updated
        /// before Cads.
        /// </summary>
        internal override bool IsInitialize
        {
            get => _isInitialize;
            set
            {
                _isInitialize = value;
                Features.IsInitialize = value;
                Cads.IsInitialize = value;
            }
        }

        /// <summary>
        /// The collections are built before the Part check, so a non-Part item still gets empty,
        /// non-null Cads and Features.
        /// </summary>
        internal MetrologyProject(global::FennoVan.Core.Data.Item item, IMetrologyConverter converter, IPublisher publisher)
            : base(item, converter, publisher)
        {
            Cads = new MetrologyCads(publisher, this);
            Features = new MetrologyFeatures(publisher, this);

            if (!(item is Part part)) return;
            foreach (Primitive primitive in part.Primitives)
            {
                // Failed conversions, and converted items of other types, are dropped.
                if (converter.TryConvert(primitive, out var nominalPrimitive))
                {
                    if (nominalPrimitive is MetrologyCadPrimitive metrologyPrimitive)
                    {
                        Cads.AddCadInternal(metrologyPrimitive);
                    }
                }
            }

            foreach (global::FennoVan.Core.Data.Item featureItem in part.Features)
            {
                if (converter.TryConvert(featureItem, out var nominalItem))
                {
                    if (nominalItem is MetrologyFeature metrologyItem)
                    {
                        Features.AddFeatureInternal(metrologyItem);
                    }
                }
            }
        }

        internal override global::FennoVan.Core.Data.Item Convert()
        {
            Part part = new Part();

            Map(part);

            return part;
        }

        internal override void Map(global::FennoVan.Core.Data.Item item)
        {
            base.Map(item);

            // base.Map reads Parent.Id, so Parent must be set before mapping.
            if (!(item is Part part))
                return;

            // Overrides the PhysicalParent that the base Map just set from Parent.
            part.PhysicalParent = null;

            foreach (MetrologyCadPrimitive metrologyCadPrimitive in Cads)
            {
                Primitive primitive = metrologyCadPrimitive.Convert() as CadPrimitive;
                // Each converted entry is added as it comes out of the cast. Whenever it is a
                // CadPrimitive, the part's Id becomes its PhysicalParent, replacing the value set
                // by MetrologyCadPrimitive.Map.
                part.Primitives.Add(primitive);
                if(primitive != null)
                    primitive.PhysicalParent = item.Id;
            }

            foreach (MetrologyFeature metrologyFeature in Features)
            {
                Feature cadItem = metrologyFeature.Convert() as Feature;
                part.Features.Add(cadItem);
                if(cadItem != null)
                    cadItem.PhysicalParent = item.Id;
            }
        }

        /// <summary>
        /// Children first, then the project itself.
        /// </summary>
        internal override void SetInitializeInternal()
        {
            Features.SetInitializeInternal();
            Cads.SetInitializeInternal();

            base.SetInitializeInternal();
        }
    }
}
