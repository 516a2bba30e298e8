/*
 * Holds circle-specific construction settings on top of the general geometry construction
 * settings. The default constructor fills in defaults through SetDefaults, and the copy
 * constructor fills in values through Set instead. SetDefaults also runs before deserialization,
 * so values read from the stream overwrite the defaults.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using GARSALIA.Core;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology.Constructions
{
    [Serializable]
    public class CircleBehaviorSettings : GeometryConstructionBehaviorSettings
    {
        /// <summary>
        /// Reading this has a side effect: if the base setting is null or of another type, it is
        /// replaced by a new CircleCloudExtractionSettings and any earlier value is lost.
        /// </summary>
        public CircleCloudExtractionSettings TypedCloudExtractionSettings
        {
            get
            {
                if( !(CloudExtractionSettings is CircleCloudExtractionSettings) )
                {
                    CloudExtractionSettings = new CircleCloudExtractionSettings();
                }
                return (CircleCloudExtractionSettings)CloudExtractionSettings;
            }
        }
        public GeometryPlanarSettings Planar = new GeometryPlanarSettings();
        public GeometryRadialSettings Radial = new GeometryRadialSettings();
        public bool UseNominalCircleForSinglePointCircleProjectionPlane;
        public CircleFit.FitType DesiredFitAlgorithm;
        public bool MakeVectorGroupForNominalAxisToActualCenter;
        public bool MakeVectorGroupForNominalCenterToActualCenter;

        public CircleBehaviorSettings() : base()
        {
            SetDefaults();
        }
        /// <summary>
        /// Skips SetDefaults, so every circle field takes its value from source through Set.
        /// </summary>
        public CircleBehaviorSettings(CircleBehaviorSettings source) : base()
        {
            Set(source);
        }

        /// <summary>
        /// The base fields are copied from any source. The circle fields are copied only when
        /// source is a CircleBehaviorSettings; otherwise they keep their current values. Planar and
        /// Radial are passed to their own Set methods rather than having their references assigned.
        /// </summary>
        public override void Set(ConstructionBehaviorSettings source)
        {
            base.Set(source);
            var cbs = source as CircleBehaviorSettings;
            if ( !(cbs is null) )
            {
                Planar.Set(cbs.Planar);
                Radial.Set(cbs.Radial);
                UseNominalCircleForSinglePointCircleProjectionPlane = cbs.UseNominalCircleForSinglePointCircleProjectionPlane;
                DesiredFitAlgorithm = cbs.DesiredFitAlgorithm;
                MakeVectorGroupForNominalAxisToActualCenter = cbs.MakeVectorGroupForNominalAxisToActualCenter;
                MakeVectorGroupForNominalCenterToActualCenter = cbs.MakeVectorGroupForNominalCenterToActualCenter;
            }
        }

        /// <summary>
        /// The parameter's default value lets the constructor call this without a streaming
        /// context. As an OnDeserializing handler, it runs before stored values are applied, so any
        /// field missing from the stream keeps the value set here.
        /// </summary>
        [OnDeserializing]
        protected void SetDefaults(StreamingContext c = new StreamingContext())
        {
            base.SetDefaults(c);
            CloudExtractionSettings = new CircleCloudExtractionSettings();
            Radial = new GeometryRadialSettings();
            UseNominalCircleForSinglePointCircleProjectionPlane = false;
            DesiredFitAlgorithm = CircleFit.FitType.LeastSquares;
            MakeVectorGroupForNominalAxisToActualCenter = MakeVectorGroupForNominalCenterToActualCenter = false;
        }
    }
}
