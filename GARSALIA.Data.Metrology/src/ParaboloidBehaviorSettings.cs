using System;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Logging;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Settings class which controls how geometry is computed.
    /// </summary>
    [Serializable]
    public class ParaboloidBehaviorSettings : GeometryConstructionBehaviorSettings
    {
        /// <summary>
        /// The initializer runs on every constructor path, so Set can always copy into Radial
        /// without a null check.
        /// </summary>
        public GeometryRadialSettings Radial = new GeometryRadialSettings();
        
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ParaboloidBehaviorSettings()
        {
            SetDefaults(); // works in the default constructor because derived class consistency with base settings must be maintained.
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public ParaboloidBehaviorSettings(ParaboloidBehaviorSettings source)
        {
            Set(source);            
        }

        /// <summary>
        /// Sets this object equal to another object's values.
        /// </summary>
        public override void Set(ConstructionBehaviorSettings source)
        {
            base.Set(source);
            var ss = source as ParaboloidBehaviorSettings;
            if (null != ss)
            {
                Radial.Set(ss.Radial);
            }
        }

        /// <summary>
        /// Runs before the fields are restored on deserialization, so values missing from the
        /// stream keep the base defaults and a new Radial.
        /// </summary>
        [System.Runtime.Serialization.OnDeserializing]
        protected void SetDefaults(System.Runtime.Serialization.StreamingContext c = default(System.Runtime.Serialization.StreamingContext))
        {
            base.SetDefaults(c);
            Radial = new GeometryRadialSettings();
        }
    }
}
