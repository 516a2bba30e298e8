using System;

namespace GARSALIA.Licensing
{
  /// <summary>
  /// Responsible for license checking
  /// </summary>
  public interface IGarsaliaLicensing
  {
    /// <summary>
    /// Check if link key belongs to product family and returns default function  code
    /// </summary>
    /// <param name="licenseCode">License server license code</param>
    /// <param name="registrationData">Registration data</param>
    /// <param name="currentBuildDateTime">Current build date time</param>
    /// <param name="msg">Message in case of error</param>
    void GarsaliaLicenseCheck(string licenseCode, string registrationData, DateTime currentBuildDateTime, out string msg);

    /// <summary>
    /// Return true if licenses maintanance is activated and informs when expired date if exists
    /// </summary>
    /// <param name="maintenanceDate">license update expiration date</param>
    bool GarsaliaGetLicenseMaintenance(ref DateTime maintenanceDate);

    /// <summary>
    /// Shutdown license manager
    /// </summary>
    bool GarsaliaLicenseShutdown();

    /// <summary>
    /// Check and initialize library
    /// </summary>
    /// <returns>True if success</returns>
    bool CheckAndInitLibrary();

    /// <summary>
    /// Check if a feature is available
    /// </summary>
    /// <param name="featureName">Feature name to check</param>
    /// <returns>True if success</returns>
    bool IsGarsaliaFeatureAvailable(string featureName);

    /// <summary>
    /// Check if a licensed feature is available and start a transaction
    /// </summary>
    /// <param name="featureName">Feature name to check</param>
    /// <param name="featureTransactionId">Feature transaction Id</param>
    /// <returns>True if success</returns>
    bool GarsaliaFeatureBegin(string featureName, out uint featureTransactionId);

    /// <summary>
    /// End a feature transaction
    /// </summary>
    bool GarsaliaFeatureEnd(string featureName, uint featureTransactionId);

    /// <summary>
    /// Generate an activaton certificate for offline Usage
    /// </summary>
    /// <param name="licenseCode">Licenses server license code</param>
    /// <param name="registrationData">Registration data</param>
    /// <returns>Certificate as a string to be used in GarsaliaActivateOfflineCertificate</returns>
    string GarsaliaGenerateOfflineLicenseActivationCertificate(string licenseCode, string registrationData);

    /// <summary>
    /// Activate license for offline usage using a certificate generated with GarsaliaGenerateOfflineLicenseActivationCertificate method
    /// </summary>
    /// <param name="licenseCode">License code</param>
    /// <param name="certificate">Certificate</param>
    void GarsaliaActivateOfflineCertificate(string licenseCode, string certificate);

    /// <summary>
    /// Generate a deactivation string with which you can release the seat in the cloud in an offline mode.
    /// </summary>
    /// <param name="licenseCode">License code</param>
    /// <returns>A certificate as a string which can to used in Licensing offline client.</returns>
    string GarsaliaGenerateOfflineLicenseDeActivationCertificate(string licenseCode);

    /// <summary>
    /// Return a seat in cloud to be used in different machine. The method needs a connection to a internet and FLS or FNLC server.
    /// </summary>
    void GarsaliaReturnLicense(string licenseCode);

    /// <summary>
    /// Return value of user defined agility
    /// </summary>
    /// <param name="agilityName">Agility name to be queried</param>
    /// <param name="agilityValue">Agility value to be returned</param>
    /// <returns>True if success</returns>
    bool GarsaliaGetLicenseUserDefinedField(string agilityName, out string agilityValue);

    /// <summary>
    /// Informs if above license is demo
    /// </summary>
    bool IsGarsaliaDemoLicense();

    /// <summary>
    /// Informs if license is a cloud license that is configured to be used with blocking strategy
    /// </summary>
    bool IsGarsaliaBlockCloud();

    /// <summary>
    /// Report a license exception
    /// </summary>
    bool GarsaliaException(string exceptionCode, string description);

    /// <summary>
    /// Expiration date
    /// </summary>
    DateTime? ExpirationDate { get; }

    /// <summary>
    /// Serial Number
    /// </summary>
    string SerialNumber { get; }

    /// <summary>
    /// If system has an active internet connection established for the license checking host
    /// </summary>
    bool HasInternetConnection { get; }

    /// <summary>
    /// Describes the current license type within the app session
    /// </summary>
    NalpeironLicenseWrapper.LicenseType CurrentLicenseType { get; }

    /// <summary>
    /// Triggers a callback in the app indicating that the license has failed 
    /// </summary>
    event EventHandler<GarsaliaLicenseException> OnKillAppEvent;

  }
}
