/*
 * Holds how a radial fit applies probe offsets and which way its surface normal points, both
 * defaulting to Auto; PushRadialSettingsIntoFit maps them onto the fit. The copy constructor and
 * Set copy both fields and need a non-null source.
 */
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class GeometryRadialSettings
    {
        public enum OffsetMode
        {
            /// <summary>
            /// Auto lets the fit choose the measured side, while Inside and Outside fix it.
            /// </summary>
            Auto,
            Inside,
            Outside,
            Ignore
        }

        public enum SurfaceDirection
        {
            Auto,
            Inward,
            Outward
        }

        public OffsetMode RadialOffsetMode = OffsetMode.Auto;
        public SurfaceDirection RadialSurfaceDirection = SurfaceDirection.Auto;

        public GeometryRadialSettings()
        {
        }
        public GeometryRadialSettings(GeometryRadialSettings source)
        {
            Set(source);
        }
        public void Set(GeometryRadialSettings source)
        {
            RadialOffsetMode = source.RadialOffsetMode;
            RadialSurfaceDirection = source.RadialSurfaceDirection;
        }
    }
}
