/*
 * Base licensing error: every constructor passes a null key and Category.General and overrides
 * PopMessage to true. A message alone gets error code -1. The parameterless form leaves Message
 * null and ErrorCode 0.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.Licensing
{
    [Serializable]
    public class LicenseError : Error
    {
        public LicenseError(string message, int errorCode = -1) : base(null, Category.General)
        {
            Message = message;
            ErrorCode = errorCode;
        }
        public LicenseError(int errorCode) : base(null, Category.General) {
            ErrorCode = errorCode;
        }
        public LicenseError() : base(null, Category.General) { }

        public string Message { get; set; }
        public int ErrorCode { get; set; }

        public override bool PopMessage => true;
    }
}
