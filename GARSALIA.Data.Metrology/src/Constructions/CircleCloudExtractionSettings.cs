using System;

using GARSALIA.Fitting;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology.Constructions
{
    /// <summary>
    /// Written for better readability of code.
    /// </summary>
    [Serializable]
    public class CircleCloudExtractionSettings : GeometryConstructionCloudExtractionSettings
    {
        /// <summary>
        /// Band offsets and widths are in building length units; these initial values hold until
        /// they are set automatically or by the user.
        /// </summary>
        public CircleExtraction.CircleExtractionMethod DesiredExtractionMethod = CircleExtraction.CircleExtractionMethod.Auto;
        public double RadialOffset = 0.1;
        public double RadialBandwith = 0.1;
        public double DepthOffset = 0.1;
        public double DepthBandwith = 0.4;
        
        public override void SetParametersAutomatically(GeometryBase nominal)
        {
            base.SetParametersAutomatically(nominal);
            
            // Uses the nominal's size as the circle radius; with no nominal or no size, the
            // current values are kept.
            var nominalsSize = nominal?.GetSize();

            if (!nominalsSize.HasValue) return;

            CircleExtraction ce = new CircleExtraction(new Circle() { Radius = nominalsSize.Value });
            RadialOffset = ce.radialOffset;
            RadialBandwith = ce.radialBandWidth;
            DepthOffset = ce.depthOffset;
            DepthBandwith = ce.depthBandWidth;
        }

        /// <summary>
        /// Takes settings in this class and communicates them to the calculation class GeometryExtraction.
        /// </summary>
        /// <param name="extractor"></param>
        public override void ApplyToExtractionClassParameters(GeometryExtraction extractor)
        {
            base.ApplyToExtractionClassParameters(extractor);

            /// Cast Extractor as a circle.
            /// The intention is that this method is overriden by derived classes
            /// tailored to their extractor type.
            var circle = extractor as CircleExtraction;

            if (!(circle is null))
            {
                circle.desiredExtractionMethod = DesiredExtractionMethod;
                // In automatic mode the default method is used and the offsets are not passed on,
                // so the extractor works with its own values.
                if (Automatic)
                {
                    circle.desiredExtractionMethod = default(CircleExtraction.CircleExtractionMethod);
                }
                else
                {
                    circle.radialOffset = RadialOffset;
                    circle.radialBandWidth = RadialBandwith;
                    circle.depthOffset = DepthOffset;
                    circle.depthBandWidth = DepthBandwith;
                }
            }
        }

    }
}
