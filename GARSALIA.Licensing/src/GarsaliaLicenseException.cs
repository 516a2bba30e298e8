using System;

namespace GARSALIA.Licensing
{
  /// <summary>
  /// A licence check refused. ErrorCode holds a licence library error code (0 when none was given),
  /// LicenseCode the licence status the refusal names (null when none was given).
  /// </summary>
  public class GarsaliaLicenseException : Exception
  {
    public GarsaliaLicenseException(string message) : base(message)
    {
    }

    public GarsaliaLicenseException(string message, int errorCode) : base(message)
    {
      ErrorCode = errorCode;
    }

    public GarsaliaLicenseException(string message, Shafer.LicenseStatus licenseCode) : base(message)
    {
      LicenseCode = licenseCode;
    }

    public int ErrorCode { get; }

    public Shafer.LicenseStatus? LicenseCode { get; }

    /// <summary>False when the refusal names a licence status that is not a valid licence (at most 0).</summary>
    public bool IsValidLicenseCode() => LicenseCode == null || (int)LicenseCode.Value > 0;

    /// <summary>True when the refusal carries a licence library error code.</summary>
    public bool IsValidErrorCode() => ErrorCode != (int)Shafer.ErrorCodes.RETURN_SUCCESS;
  }

  public class GarsaliaLicenseInternetException : GarsaliaLicenseException
  {
    public GarsaliaLicenseInternetException(string message) : base(message) { }
    public GarsaliaLicenseInternetException(string message, int errorCode) : base(message, errorCode) { }
  }

  public class GarsaliaLicenseRemoteSessionException : GarsaliaLicenseException
  {
    public GarsaliaLicenseRemoteSessionException(string message) : base(message) { }
  }

  public class GarsaliaLicenseLeaseException : GarsaliaLicenseException
  {
    public GarsaliaLicenseLeaseException(string message) : base(message) { }
  }

  public class GarsaliaLicenseSubscriptionException : GarsaliaLicenseException
  {
    public GarsaliaLicenseSubscriptionException(string message) : base(message) { }
  }

  public class GarsaliaLicenseInactiveException : GarsaliaLicenseException
  {
    public GarsaliaLicenseInactiveException(string message) : base(message) { }
  }

  public class GarsaliaLicenseActivationsExceededException : GarsaliaLicenseException
  {
    public GarsaliaLicenseActivationsExceededException(string message) : base(message) { }
  }

  public class GarsaliaLicenseMaintenanceException : GarsaliaLicenseException
  {
    public GarsaliaLicenseMaintenanceException(string message) : base(message) { }
  }

  public class GarsaliaLicenseActivationRequiredException : GarsaliaLicenseException
  {
    public GarsaliaLicenseActivationRequiredException(string message) : base(message) { }
  }
}
