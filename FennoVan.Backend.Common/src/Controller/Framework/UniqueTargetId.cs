using System;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Backend.Common.Controller.Framework
{
    /// <summary>
    /// Identity rests only on the stored int. Two instances with equal _hash compare equal even if
    /// they were built from different inputs.
    /// </summary>
    [Serializable]
    public class UniqueTargetId
    {
        /// <summary>
        /// This value is computed once in the constructor. Equals, == and GetHashCode all use it.
        /// </summary>
        private readonly int _hash;

        /// <summary>
        /// Uniquely identifies a target using the serial number
        /// </summary>
        public UniqueTargetId(DeviceType type, string serialNumber)
        {
            // A null serialNumber throws NullReferenceException from GetHashCode.
            _hash = ((int)type) ^ 23 + serialNumber.GetHashCode();
        }

        /// <summary>
        /// Uniquely identifies a target using offset values - used for generic targets which don't have a serial number
        /// </summary>
        public UniqueTargetId(DeviceType type, double radialOffset, double planarOffset, double admOffset)
        {
            // Offsets are scaled to integers before combining, so differences below 0.01 (radial,
            // planar) or 0.001 (adm) do not change the id.
            if (type ==  DeviceType.Tracker || type == DeviceType.BallDirect || type == DeviceType.MagnetDirect || type == DeviceType.RMP || type == DeviceType.Gimbal) { throw new ArgumentException("This constructior is invalid for the provided device type"); }
            _hash = ((int)type) ^ 23 + (int)(radialOffset * 100) + (int)(planarOffset * 100) + (int)(admOffset * 1000);
        }

        /// <summary>
        /// Generates a controller compatible sequential HashCode for a Target
        /// (Not for use with tracker devices because it is risky to assume a default SN)
        /// </summary>
        public UniqueTargetId(DeviceType type)
        {
            // These device types are rejected here because they need a serial number.
            if (type == DeviceType.Tracker || type == DeviceType.BallDirect || type == DeviceType.MagnetDirect || type == DeviceType.RMP || type == DeviceType.Gimbal) { throw new ArgumentException("This constructior is invalid for the provided device type"); }
            // Every instance of the same type gets the same id with this overload.
            _hash = ((int)type) ^ 23;
        }

        public override int GetHashCode()
        {
            return _hash;
        }

        public override bool Equals(Object obj)
        {
            // Any non-UniqueTargetId argument, including null, gives false.
            var other = obj as UniqueTargetId;
            return other != null && _hash == other._hash;
        }

        /// <summary>
        /// Two null operands compare equal. Null against an instance is unequal, because null never
        /// equals an int.
        /// </summary>
        public static bool operator == (UniqueTargetId obj1, UniqueTargetId obj2)
        {
            return obj1?._hash == obj2?._hash;
        }

        public static bool operator !=(UniqueTargetId obj1, UniqueTargetId obj2)
        {
            return obj1?._hash != obj2?._hash;
        }
    }
}
