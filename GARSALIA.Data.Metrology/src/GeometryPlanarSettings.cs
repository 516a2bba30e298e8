/*
 * Holds how a planar fit treats probe offsets and whether its final normal is reversed;
 * PushPlanarSettingsIntoFit maps these onto the fit. The copy constructor and Set copy both fields
 * and need a non-null source.
 */
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class GeometryPlanarSettings
    {
        public enum Mode
        {
            Auto,
            ReverseOffset,
            Ignore
        }

        public Mode PlanarOffsetMode = Mode.Auto;
        public bool ReverseDirection = false;

        public GeometryPlanarSettings()
        {
        }
        public GeometryPlanarSettings(GeometryPlanarSettings source)
        {
            Set(source);
        }
        public void Set(GeometryPlanarSettings source)
        {
            PlanarOffsetMode = source.PlanarOffsetMode;
            ReverseDirection = source.ReverseDirection;
        }
    }
}
