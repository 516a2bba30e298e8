/*
 * Linear motion extended with an absolute circle normal and centre point.
 */
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Data.Motion
{
    public interface ICircleMotion : ILinearMotion
    {
        NormalVector AbsoluteNormal { get; }
        Point AbsoluteCenter { get; }
    }
}
