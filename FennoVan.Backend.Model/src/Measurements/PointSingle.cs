/*
 * Measurement of a single point. A new one gets one Vertex primitive and a light green colour, and
 * Point gives that vertex's absolute transform.
 */
using System.Linq;
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Core.Data.Measurements;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Model.Measurements
{
    [ContinuouslyIncreaseName]
    [TypeMapping(typeof(FennoVan.Core.Data.Measurements.PointSingle))]
    public class PointSingle : Measurement
    {
        internal PointSingle(IModelManager modelManager) : base(modelManager)
        {
            Color = Color.LightGreen;

            Primitives.Add(modelManager.Create<FennoVan.Backend.Model.Primitives.Vertex>());
        }

        /// <summary>
        /// No vertex is added here, unlike in the constructor above.
        /// </summary>
        internal PointSingle(IModelManager modelManager, IConverter converter, object item,bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
           
        }

        public override string DefaultName => "Point";

        public Transform Point
        {
            get
            {
                var first = Primitives.FirstOrDefault(primitive => primitive is FennoVan.Backend.Model.Primitives.Vertex);

                // Without a Vertex primitive, the measurement's own absolute transform is returned
                // instead.
                if (!(first is FennoVan.Backend.Model.Primitives.Vertex vertex))
                    return AbsoluteTransform;

                return vertex.AbsoluteTransform;
            }
        }
    }
}
