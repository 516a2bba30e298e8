// Stand-in for the licence vendor's SDK wrapper class `Shafer` (it fronts the native licence library
// ShaferFilechck.dll and its licence server, which can't be had). Only the members 038 calls.
// It always refuses, as the library does when its licence server is absent: init fails, every call
// answers RETURN_NOT_INITED, the status says no licence, no internet connection to the server.
// It never reports a valid licence; no key, date, setting or call sequence changes that.
using System;

public class Shafer
{
  public enum ErrorCodes
  {
    RETURN_SUCCESS = 0,
    RETURN_NOT_INITED = -1,
    INTERNAL_ASSERT = -2,
    PROD_LCINACTIVE = -3,
  }

  /// <summary>Licence status (at most 0: no valid licence) and licence type values.</summary>
  public enum LicenseStatus
  {
    GENERIC_UNDEFINED = 0,
    STUDIO_LCVALID_PROFESSIONAL = 1,
    STUDIO_LCVALID_TRIAL = 2,
    CONCURRENT_LCVALID_PROFESSIONAL = 3,
    CONCURRENT_LCVALID_STUDENT = 4,
    GENERIC_MAINTENANCEVALID = 5,
    GENERIC_NON_PROFIT = 6,
    GENERIC_SUBSCRIPTIONVALID = 7,
    WEBCHECKIN_VALID_SUBSCRIPTION = 8,
    USB_LICENSE_VALID = 9,
    dUSB_LICENSE_VALID = 10,
    STUDIO_LCINVALID_PROFESSIONAL = -1,
    CONCURRENT_LCINVALID_PROFESSIONAL = -2,
    CONCURRENT_LCINVALID_PROFESSIONAL_ALLOWEDACTIVATIONS_EXCEEDED = -3,
    CONCURRENT_LCINVALID_STUDENT = -4,
    CONCURRENT_LCINVALID_STUDENT_WEBCHECKINERROR = -5,
    CONCURRENT_PROLICENSE_DELETED = -6,
    STUDIO_PROLICENSE_DELETED = -7,
    STUDIO_PROLICENSE_RETURNED = -8,
    PROD_SUBSCRIPTION_EXPIRED = -9,
    PROD_LCINACTIVE = -10,
    PROD_ALLOWED_ACTIVATIONS_EXCEEDED = -11,
  }

  public enum PrivacyValues
  {
    OFF = 0,
    ON = 1,
  }

  private const int Refused = (int)ErrorCodes.RETURN_NOT_INITED;

  public int init(int customerId, int productId, uint securityX, uint securityY, uint securityZ, int logLevel) => Refused;
  public int ApplicationEndNSL() => Refused;
  public int TestInternetConnection2() => Refused;

  public int GetLicenseStatus(ref int licenseStatus)
  {
    licenseStatus = (int)LicenseStatus.GENERIC_UNDEFINED;
    return Refused;
  }

  public int GetLicense(string licenseCode, string registrationData) => Refused;
  public int GetLicenseCode(ref string licenseCode) => Refused;
  public int GetLicenseInfo(ref uint licenseType, ref uint activationType) => Refused;
  public int GetMaintenanceExpiryDate(ref DateTime maintenanceDate) => Refused;
  public int GetSubscriptionExpiryDate(ref string endDate) => Refused;
  public int GetLeaseExpiryDate(ref string endDate) => Refused;
  public int GetTrialExpiryDate(ref string endDate) => Refused;
  public int GetAAFieldValue(string fieldName, ref string fieldValue) => Refused;
  public int GetFeatureStatus(string featureName, ref int isAvailable)
  {
    isAvailable = 0;
    return Refused;
  }

  public int FeatureStart(string licenseCode, string featureName, ref uint transactionId) => Refused;
  public int FeatureEnd(string licenseCode, string featureName, uint transactionId) => Refused;
  public int GetActivationCert(string licenseCode, ref string certificate, string registrationData) => Refused;
  public int ImportActivationCert(string licenseCode, string certificate) => Refused;
  public int GetDeactivationCert(string licenseCode, ref string certificate) => Refused;
  public int ReturnLicense(string licenseCode) => Refused;
  public int ApplicationStart(string appKeyDetails, string culture, string appIdVersion, string edition, string appVersion, string mode) => Refused;
  public int ApplicationEnd(string appKeyDetails) => Refused;
  public int SetPrivacy(PrivacyValues privacy) => Refused;
  public int GetPrivacy() => Refused;
  public int Exception(string licenseCode, string exceptionCode, string description) => Refused;
  public int CustomAnalytics(string key, string analyticData) => Refused;
  public int NSLGetVMInfo(ref uint isVirtualMachine, ref string hypervisor) => Refused;

  public int GetCloudLibraryVersion(out string version)
  {
    version = null;
    return Refused;
  }

  public static LicenseStatus GetLicenseType(uint licenseType) => (LicenseStatus)licenseType;
  public static uint GetActivationType(uint activationType) => activationType;

  /// <summary>The code's name; the wrapper then asks GetErrorMessage for the text.</summary>
  public static string ToStringEnums(ErrorCodes errorCode) => errorCode.ToString();

  public static string ToStringEnums(LicenseStatus status) =>
    Enum.IsDefined(typeof(LicenseStatus), status) ? status.ToString().Replace('_', ' ') : "License status " + (int)status;

  public static int GetErrorMessage(int errorCode, ref string message)
  {
    message = errorCode == (int)ErrorCodes.RETURN_NOT_INITED
      ? "The licence library is not initialised: no licence server can be reached."
      : "Licence library error " + errorCode + ".";
    return (int)ErrorCodes.RETURN_SUCCESS;
  }
}
