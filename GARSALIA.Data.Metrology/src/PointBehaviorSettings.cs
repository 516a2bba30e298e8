/*
 * Holds the settings for constructing a point feature, along with the manual cloud-extraction
 * parameters that are pushed into a point extractor. PointBehaviorSettings keeps its
 * CloudExtractionSettings as a PointCloudExtractionSettings in three places: in its constructor,
 * before deserialization fills fields, and lazily through the typed accessor if something else was
 * assigned. PointCloudExtractionSettings copies mode, length and radius onto a PointExtraction
 * only when automatic extraction is off.
 */
using System;
using System.Runtime.Serialization;

using GARSALIA.Core;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class PointBehaviorSettings : GeometryConstructionBehaviorSettings
    {
        public PointBehaviorSettings()
        {
            SetDefaults();    //Called because this is not a product of deserialization
        }
        public PointBehaviorSettings(PointBehaviorSettings source)
        {
            Set(source);
        }

        /// <summary>
        /// A null or differently typed extraction settings object is replaced with a fresh default
        /// instance before the cast, so the cast cannot fail, but any values held by the replaced
        /// object are lost.
        /// </summary>
        public PointCloudExtractionSettings TypedCloudExtractionSettings
        {
            get
            {
                if (!(CloudExtractionSettings is PointCloudExtractionSettings))
                {
                    CloudExtractionSettings = new PointCloudExtractionSettings();   //Make sure we have a valid one
                }
                return (PointCloudExtractionSettings)CloudExtractionSettings;
            }
        }

        /// <summary>
        /// Only the base settings are copied; this type adds no fields of its own to copy.
        /// </summary>
        public override void Set(ConstructionBehaviorSettings source)
        {
            base.Set(source);
        }

        /// <summary>
        /// Runs before the serializer restores fields, so anything absent from the stream keeps
        /// these defaults; the optional StreamingContext lets the constructor call it with no
        /// argument.
        /// </summary>
        [OnDeserializing]
        new protected void SetDefaults(StreamingContext c = new StreamingContext())
        {
            base.SetDefaults(c);
            CloudExtractionSettings = new PointCloudExtractionSettings();
        }
    }


    [Serializable]
    public class PointCloudExtractionSettings : GeometryConstructionCloudExtractionSettings
    {
        public override void ApplyToExtractionClassParameters(GeometryExtraction extractor)
        {
            base.ApplyToExtractionClassParameters(extractor);

            var pointExtraction = extractor as PointExtraction;
            // In automatic mode, or for an extractor that is not a PointExtraction, nothing beyond
            // the base call is written.
            if (pointExtraction != null && !Automatic)
            {
                pointExtraction.cylindricZone = ExtractionMode == ExtractionMethods.Cylindric;
                pointExtraction.captureLength = ExtractionLength;
                pointExtraction.captureRadius = ExtractionRadius;
            }
        }

        public enum ExtractionMethods
        {
            Spherical=0,
            Cylindric
        }

        /// <summary>
        /// The automatic values match the field initializers (spherical zone, radius 0.10, length
        /// 0.20) and do not depend on the nominal passed here.
        /// </summary>
        public override void SetParametersAutomatically(GeometryBase nominal)
        {
            base.SetParametersAutomatically(nominal);

            ExtractionMode = ExtractionMethods.Spherical;
            ExtractionRadius = 0.10; ExtractionLength = 0.20;
        }

        public ExtractionMethods ExtractionMode = ExtractionMethods.Spherical;

        public double ExtractionRadius = 0.1, ExtractionLength = 0.2;

    }
}
