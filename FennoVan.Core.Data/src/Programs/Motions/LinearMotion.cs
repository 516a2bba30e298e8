using System;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Motion;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Programs.Motions
{
    /// <summary>
    ///     This <see cref="Motion" /> is a <see cref="LinearMotionBase" /> - movement along a straight line.
    /// </summary>
    [Serializable]
    public class LinearMotion : LinearMotionBase
    {
    }
}
