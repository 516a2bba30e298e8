/*
 * LicenseError subtype with the same three constructor forms; the message overload here needs an
 * explicit error code.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.Licensing
{
    [Serializable]
    public class LicenseActivationRequiredError : LicenseError
    {
        public LicenseActivationRequiredError(string message, int errorCode) : base(message, errorCode) { }
        public LicenseActivationRequiredError(int errorCode) : base(errorCode) { }

        public LicenseActivationRequiredError() { }
    }
}
