/*
 * Settings for the sphere behavior that add radial fit options to the shared construction
 * settings. Defaults are applied both on construction and just before deserialization. Set copies
 * the base settings and, for a sphere source only, its radial options.
 */
using System;
using System.Runtime.Serialization;
using GARSALIA.CAD;
using GARSALIA.CADAlignment;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class SphereBehaviorSettings : GeometryConstructionBehaviorSettings
    {
        public GeometryRadialSettings Radial = new GeometryRadialSettings();

        public SphereBehaviorSettings()
        {
            SetDefaults();
        }

        public SphereBehaviorSettings(SphereBehaviorSettings source)
        {
            Set(source);
        }

        public override void Set(ConstructionBehaviorSettings source)
        {
            base.Set(source);

            var src = source as SphereBehaviorSettings;
            // A non-sphere source still copies the base settings but leaves Radial unchanged.
            if (src != null)
            {
                Radial.Set(src.Radial);
            }

        }

        /// <summary>
        /// Runs before field values are read, so streams without Radial still end with a fresh
        /// instance; the constructor calls it with the default context.
        /// </summary>
        [OnDeserializing]
        protected void SetDefaults(StreamingContext c = new StreamingContext())
        {
            base.SetDefaults(c);
            Radial = new GeometryRadialSettings();
        }
    }
}
