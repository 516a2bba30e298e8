/*
 * LicenseError subtype; its message overload requires an explicit error code, with no default.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.Licensing
{
    [Serializable]
    public class LicenseInactiveError : LicenseError
    {
        public LicenseInactiveError(string message, int errorCode) : base(message, errorCode) { }
        public LicenseInactiveError(int errorCode) : base(errorCode) { }

        public LicenseInactiveError() { }
    }
}
