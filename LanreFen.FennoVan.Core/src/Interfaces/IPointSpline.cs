/*
 * Spline over points, interpolated by interval index and parameter t.
 */
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface IPointSpline
    {
        Point Interpolate(int interval, double t);
    }
}
