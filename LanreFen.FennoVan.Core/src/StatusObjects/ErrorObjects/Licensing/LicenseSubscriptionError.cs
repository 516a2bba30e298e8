/*
 * LicenseError subtype; its message overload requires an explicit error code, with no default
 * value.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.Licensing
{
    [Serializable]
    public class LicenseSubscriptionError : LicenseError
    {
        public LicenseSubscriptionError(string message, int errorCode) : base(message, errorCode) { }
        public LicenseSubscriptionError(int errorCode) : base(errorCode) { }

        public LicenseSubscriptionError() { }
    }
}
