using System;
using LanreFen.FennoVan.Core.Data.Motion;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Programs.Motions
{
    /// <summary>
    ///     This <see cref="Motion" /> has a <see cref="JointMotionParameters" />s which are used for creating it in a
    ///     <see cref="Program" />.
    /// </summary>
    [Serializable]
    public class JointMotion : Motion
    {
        /// <summary>
        ///     The parameters used for this <see cref="JointMotion" />.
        /// </summary>
        public IJointMotionParameters Parameters { get; set; }
    }
}
