using System.Collections.Generic;

namespace LanreFen.FennoVan.Core.Interfaces
{
    /// <summary>
    /// Joint values with their units, one entry per joint.
    /// </summary>
    public interface IJointUnitSet : IList<IUnitValue>
    {
    }

    public interface ILuDecomposition : IMatrixDecomposition
    {
    }

    public interface ICholeskyDecomposition : IMatrixDecomposition
    {
    }
}
