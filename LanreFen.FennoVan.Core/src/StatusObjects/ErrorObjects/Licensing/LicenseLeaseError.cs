/*
 * LicenseError subtype; its message overload requires an explicit error code, with no default.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.Licensing
{
    [Serializable]
    public class LicenseLeaseError : LicenseError
    {
        public LicenseLeaseError(string message, int errorCode) : base(message, errorCode) { }
        public LicenseLeaseError(int errorCode) : base(errorCode) { }

        public LicenseLeaseError() { }
    }
}
