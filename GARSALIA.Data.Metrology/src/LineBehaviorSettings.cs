/*
 * Holds the line-specific flags on top of the shared geometry construction settings, with defaults
 * applied both on construction and before deserialization, and a Set that copies them from another
 * settings object.
 */
using System;

using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
    #region LineBehaviorSettings

    [Serializable]
    public class LineBehaviorSettings : GeometryConstructionBehaviorSettings
    {        
        public bool OffsetLineInProjectionPlane;
        public bool ReverseOffsetDirectionOfLineInProjectionPlane;
        public bool ReverseDirection;
        /// <summary>
        /// Default constructor.
        /// </summary>
        public LineBehaviorSettings()
        {
            SetDefaults(); // works in the default constructor because derived class consistency with base settings must be maintained.
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public LineBehaviorSettings(LineBehaviorSettings source)
        {
            Set(source);            
        }

        /// <summary>
        /// The base values are copied first. The three line flags are copied only when the source
        /// is a LineBehaviorSettings, so any other settings type leaves this object's current flag
        /// values unchanged.
        /// </summary>
        public override void Set(ConstructionBehaviorSettings source)
        {
            base.Set(source);
            var line = source as LineBehaviorSettings;
            if (null != line)
            {
                OffsetLineInProjectionPlane = line.OffsetLineInProjectionPlane;
                ReverseDirection = line.ReverseDirection;
                ReverseOffsetDirectionOfLineInProjectionPlane = line.ReverseOffsetDirectionOfLineInProjectionPlane;
            }
        }

        /// <summary>
        /// Runs before the serializer restores fields, so a stream that lacks one of these flags
        /// keeps its default here: offset on, no reversal.
        /// </summary>
        [System.Runtime.Serialization.OnDeserializing]
        protected void SetDefaults(System.Runtime.Serialization.StreamingContext c = default(System.Runtime.Serialization.StreamingContext))
        {
            base.SetDefaults(c);
            OffsetLineInProjectionPlane = true;
            ReverseOffsetDirectionOfLineInProjectionPlane = false;
            ReverseDirection = false;
        }
    }
    #endregion

}
