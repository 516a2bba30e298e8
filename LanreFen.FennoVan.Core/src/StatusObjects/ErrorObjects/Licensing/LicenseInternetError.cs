/*
 * LicenseError subtype; its message overload requires an explicit error code, with no default.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.Licensing
{
    [Serializable]
    public class LicenseInternetError : LicenseError
    {
        public LicenseInternetError(string message, int errorCode) : base(message, errorCode) { }
        public LicenseInternetError(int errorCode) : base(errorCode) { }

        public LicenseInternetError() { }
    }
}
