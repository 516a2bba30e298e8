using System;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Programs.Motions
{
    /// <summary>
    ///     This joint motion is used to go to a specific home position.
    /// </summary>
    [Serializable]
    public class HomeMotion : JointMotion
    {
    }
}
