/*
 * LicenseError subtype with the same three constructor forms; the message overload here needs an
 * explicit error code.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.Licensing
{
    [Serializable]
    public class LicenseActivationsExceededError : LicenseError
    {
        public LicenseActivationsExceededError(string message, int errorCode) : base(message, errorCode) { }
        public LicenseActivationsExceededError(int errorCode) : base(errorCode) { }

        public LicenseActivationsExceededError() { }
    }
}
