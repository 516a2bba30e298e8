/*
 * LicenseError subtype whose message overload keeps the base default error code of -1 when none is
 * given.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.Licensing
{
    [Serializable]
    public class LicenseConfigurationError : LicenseError
    {
        public LicenseConfigurationError(string message, int errorCode = -1) : base(message, errorCode) { }
        public LicenseConfigurationError(int errorCode) : base(errorCode) { }

        public LicenseConfigurationError() { }
    }
}
