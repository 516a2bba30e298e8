/*
 * Converts between a metrology plane and the exchanged Plane item. The internal constructor copies
 * the incoming plane's outline points, and Convert builds a new Plane and fills it through Map.
 * Map applies the base fields first and then writes the points, cloning each point in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Core.Data.Primitives;
using LanreFen.A2M.API.Interfaces;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace LanreFen.A2M.API.Model.Primitives
{
    /// <summary>
    /// Maps to the exchanged Plane type; the plane is bounded by its outline Points, which the
    /// caller fills in place and which are sent with the plane.
    /// </summary>
    [Serializable]
    [LanreFen.FennoVan.Core.Attributes.TypeMapping(typeof(Plane))]
    public class MetrologyPlane : MetrologyPrimitive
    {
        public MetrologyPlane(Guid id)
            : base(id)
        {
        }

        [JsonConstructor]
        public MetrologyPlane()
        {
        }

        internal MetrologyPlane(global::FennoVan.Core.Data.Item item, IMetrologyConverter converter, IPublisher publisher)
            : base(item, converter, publisher)
        {
            // A plane item with null Points, or a non-plane item, leaves the empty list from the
            // initializer.
            if (item is Plane plane && plane.Points != null)
                Points = plane.Points.Select(p => p.Clone()).ToList();
        }

        /// <summary>
        /// The private setter means callers edit this list in place rather than replacing it.
        /// </summary>
        public List<Point> Points { get; private set; } = new List<Point>();

        internal override global::FennoVan.Core.Data.Item Convert()
        {
            Plane plane = new Plane();

            Map(plane);

            return plane;
        }

        internal override void Map(global::FennoVan.Core.Data.Item item)
        {
            // The base fields, including the actual-or-nominal type, are applied before the
            // points.
            base.Map(item);

            if (item is Plane plane)
                plane.Points = Points.Select(p => p.Clone()).ToList();
        }
    }
}
