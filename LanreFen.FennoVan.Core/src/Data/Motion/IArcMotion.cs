using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Data.Motion
{
    /// <summary>
    /// An arc is given by the linear target plus this auxiliary via point.
    /// </summary>
    public interface IArcMotion : ILinearMotion
    {
        /// <summary>
        /// This is the second point of the CARTESIAN ARC
        /// </summary>
        Transform AuxiliaryAbsoluteTransform { get; }
    }
}
