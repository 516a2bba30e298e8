using System;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Motion;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Programs.Motions
{
    /// <summary>
    ///     <para>
    ///         This motion is the base <see cref="Motion" /> for all linear motions. It holds an
    ///         <see cref="LinearMotionParameters" /> and a <see cref="Transform" />. CircleMotion is inherited from this base
    ///         class.
    ///     </para>
    /// </summary>
    [Serializable]
    public abstract class LinearMotionBase : Motion
    {
        /// <summary>
        ///     Gets or sets the <see cref="LinearMotionParameters" /> used in this linear movement.
        /// </summary>
        public ILinearMotionParameters Parameters { get; set; }
    }
}
