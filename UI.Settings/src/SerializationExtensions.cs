/*
 * Reads typed SerializationInfo entries, turning any exception, such as a missing key, into a
 * fallback.
 */
using System;
using System.Runtime.Serialization;

namespace UI.Settings
{
    internal static class SerializationExtensions
    {
        public static bool GetValue<TType>(this SerializationInfo info, string key, ref TType value)
        {
            try
            {
                value = (TType)info.GetValue(key, typeof(TType));
                return true;
            }
            catch (Exception)
            {
                // The ref value keeps the caller's preset here, because the assignment happens
                // only after a successful cast.
                return false;
            }
        }

        public static TType GetValueSafe<TType>(this SerializationInfo info, String key)
        {
            try
            {
                return (TType)info.GetValue(key, typeof (TType));
            }
            catch (Exception)
            {
                // A stored default, e.g. 0 for int, looks the same as a failure.
                return default (TType);
            }
        }
    }
}
