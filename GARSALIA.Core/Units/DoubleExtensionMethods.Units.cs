using System;

namespace GARSALIA.Core
{
    /// <summary>
    /// Unit conversion as an extension of double (e.g. 10.0.Convert(Micron, Meter)).
    /// Partial: other double helpers of this class live in their own files.
    /// </summary>
    public static partial class DoubleExtensionMethods
    {
        public static double Convert(this double value, UnitOfLength.UnitType from, UnitOfLength.UnitType to)
        {
            return UnitOfLength.Convert(value, from, to);
        }

        public static double Convert(this double value, UnitOfAngle.UnitType from, UnitOfAngle.UnitType to)
        {
            return UnitOfAngle.Convert(value, from, to);
        }
    }
}
