/*
 * Converts an NVector into a new GeoPoint, passing its x, y and z components in order.
 */
using PrizMetrik.Geometry;
using GARSALIA.Core;

namespace GARSALIA.Fitting.Geometry.PrizMetrik
{
    internal static class PrizMetrikExtensionMethods
    {
        public static GeoPoint GetGeoPoint(this NVector vec)
        {
            return new GeoPoint(vec.x, vec.y, vec.z);
        }
    }
}
