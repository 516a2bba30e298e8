/*
 * LicenseError subtype; its message overload requires an explicit error code, with no default
 * value.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.Licensing
{
    [Serializable]
    public class LicenseMaintenanceError : LicenseError
    {
        public LicenseMaintenanceError(string message, int errorCode) : base(message, errorCode) { }
        public LicenseMaintenanceError(int errorCode) : base(errorCode) { }

        public LicenseMaintenanceError() { }
    }
}
