/*
 * Spline over transforms with interpolation, and a length estimate that uses 10 steps by default.
 */
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface ITransformSpline
    {
        Transform Interpolate(int interval, double t);

        double CalculateLength(int steps = 10);
    }
}
