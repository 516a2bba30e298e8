/*
 * A 3D displacement; NTransform maps it through MultiplyRot alone, so a frame's translation never
 * moves it.
 */
using System;

namespace GARSALIA.Core
{
    /// <summary>A displacement: transforms map it by rotation only (no translation).</summary>
    [Serializable]
    public class NFreeVector : NVector
    {
        public NFreeVector() { }
        public NFreeVector(double x, double y, double z) : base(x, y, z) { }
        public NFreeVector(NVector v) : base(v.x, v.y, v.z) { }

        public new NFreeVector MakeCopy() => new NFreeVector(x, y, z);

        /// <summary>
        /// Calls the base Normalize, then returns this same object typed as NFreeVector so calls
        /// can chain.
        /// </summary>
        public new NFreeVector Normalize()
        {
            base.Normalize();
            return this;
        }
    }
}
