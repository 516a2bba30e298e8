/*
 * Wraps the native Shafer licensing library behind IGarsaliaLicensing: it initializes the library
 * once per process, validates or acquires a license at startup, and ends the session on shutdown.
 * GarsaliaLicenseCheck is the entry point that has to run first: it records the build date, calls
 * CheckAndInitLibrary, resolves the license status by fetching a license from the server or
 * refreshing it, checks expiry according to license type, starts an application session, and only
 * then enables a 15-minute timer. The timer handler and a background refresh repeat the status
 * check. When that check fails, they set Environment.ExitCode and raise OnKillAppEvent on a
 * thread-pool thread instead of throwing. The license code is kept in License.txt in a shared
 * folder under CommonApplicationData, which the cleanup routines wipe and then restore.
 */
using System;
using System.Composition;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Claims;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Licensing
{
  /// <summary>
  /// Exported through MEF as IGarsaliaLicensing with [Shared], so importers get one common
  /// instance. Its timer and its event subscribers therefore belong to that one object.
  /// </summary>
  [Export(typeof(IGarsaliaLicensing))]
  [Shared]
  public class NalpeironLicenseWrapper : IGarsaliaLicensing
  {
    /// <summary>
    /// Win32 P/Invoke used only by IsRemoteSession.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    static extern int GetSystemMetrics(int smIndex);
    /// <summary>
    /// Holds the return code of the most recent library call made by most public methods. Each call
    /// overwrites it, so read it straight after the call of interest.
    /// </summary>
    private int ShaferError;

    private Shafer oShafer = new Shafer();
    /// <summary>
    /// These identifiers and the three constants below are passed unchanged to oShafer.init in
    /// CheckAndInitLibrary. Nothing in this class assigns them afterwards.
    /// </summary>
    private int CustomerID = 0;
    private int ProductID = 0;
    private uint SecurityConstantX = 0;
    private uint SecurityConstantY = 0;
    private uint SecurityConstantZ = 0;

    /// <summary>
    /// Set by GarsaliaLicenseCheck and read later by the timer and the background refresh for the
    /// maintenance comparison. Until the first check it is DateTime.MinValue, so any maintenance
    /// date would pass LicenseMaintenanceCheck.
    /// </summary>
    private DateTime lastKnownBuildDateTime = new DateTime();

    /// <summary>
    /// System.Timers.Timer raises Elapsed on a thread-pool thread, so license_timer_Tick runs
    /// concurrently with the rest of the application.
    /// </summary>
    private System.Timers.Timer timer = new System.Timers.Timer();

    /// <summary>
    /// Static, so it is shared by every instance in the process. CheckAndInitLibrary sets it after
    /// a successful init. GarsaliaLicenseShutdown and ForceClean clear it so that the next check
    /// initializes the library again.
    /// </summary>
    private static bool bLibraryInitComplete = false;

    /// <summary>
    /// Coarse license category derived in GetCurrentLicenseType. It picks which expiry date is read
    /// and which expiry rule applies.
    /// </summary>
    public enum LicenseType
    {
      UnknownLicense = 0,
      TrialLicense,
      PerpetualLicense,
      SubscriptionLicense,
    }

    private static readonly ILogIt _logger = LogItFactory.Instance.GetLogger("Licensing");

    /// <summary>
    /// Lazily opened or created by IsExecutionAllowed and released by
    /// CleanupRemoteExecutionTracking. It stays null when the session is not remote or when no slot
    /// was obtained.
    /// </summary>
    private static System.Threading.Semaphore LimitRemoteExecutions = null;
    /// <summary>
    /// Hands the translator to the static Strings class, which supplies the localized messages used
    /// below, and configures the timer without starting it.
    /// </summary>
    [ImportingConstructor()]
    public NalpeironLicenseWrapper(ITranslate translator)
    {
      Strings.Translator = translator;
      this.timer.Elapsed += license_timer_Tick;
      // 900000 ms is 15 minutes between refresh checks once GarsaliaLicenseCheck enables the
      // timer.
      this.timer.Interval = 900000;
      this.timer.Enabled = false;
    }
    private void license_timer_Tick(object sender, EventArgs e)
    {
      // Disabled for the duration of the work so that a slow network refresh cannot overlap the
      // next Elapsed event. The finally block re-enables it whatever happens.
      this.timer.Enabled = false;
      try
      {
        int LicenseStatus = 0;
        // A failing status call publishes a kill event with exit code -115, but the method then
        // goes on to the deleted-license test and the refresh below, so more than one kill event
        // can be raised in a single tick.
        int rc = this.oShafer.GetLicenseStatus(ref LicenseStatus);
        //need to check for $STREAM$ cloud errors -1100:-1198
        // and trigger application teardown
        if (rc != (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
        {
          string sdkErrorString = GetSdkErrorString(rc);
          _logger.Fatal(sdkErrorString);
          _logger.Error("Environment.Exit() in NalpeironLicenseWrapper");
          Environment.ExitCode = -115;
          PublishKillEvent(new GarsaliaLicenseException(sdkErrorString, rc));
        }
        //if license state returns STUDIO_PROLICENSE_DELETED, then trigger app teardown.
        if (LicenseStatus == (int)Shafer.LicenseStatus.STUDIO_PROLICENSE_DELETED)
        {
          // The message is built from rc, which at this point is usually the success code, while
          // the exception carries the license status value. Exit code -116 marks this case.
          string sdkErrorString = GetSdkErrorString(rc);
          _logger.Fatal(sdkErrorString);
          _logger.Error("Environment.Exit() in NalpeironLicenseWrapper");
          Environment.ExitCode = -116;
          PublishKillEvent(new GarsaliaLicenseException(sdkErrorString, LicenseStatus));
        }

        try
        {
          //call refresh
          _logger.Debug("Attempting License Refresh [license_timer_Tick]");
          // RefreshCurrentLicense returns false without throwing when offline, and LicenseStatus
          // then keeps the value read above. Any GarsaliaLicenseException from the refresh or from
          // the expiry check becomes exit code -117 and a kill event.
          RefreshCurrentLicense(ref LicenseStatus);
          string errmsg = "";
          GarsaliaCheckLicenseStatus(LicenseStatus, lastKnownBuildDateTime, out errmsg);
        }
        catch (GarsaliaLicenseException ex)
        {
          _logger.Fatal(ex.Message);
          _logger.Error("Environment.Exit() in NalpeironLicenseWrapper");
          Environment.ExitCode = -117;
          PublishKillEvent(ex);
        }
      }
      finally
      {
        // Re-enabled even after a kill event, so ticks continue every 15 minutes until the
        // subscriber actually ends the process.
        this.timer.Enabled = true;
      }
    }

    /// <summary>
    /// Raised when the license becomes invalid at runtime. The argument carries the reason, and
    /// Environment.ExitCode has already been set to a value that identifies the path taken.
    /// </summary>
    public event EventHandler<GarsaliaLicenseException> OnKillAppEvent;
    /// <summary>
    /// Invokes the handlers on a thread-pool task, so the caller returns immediately and the
    /// handlers must not assume they run on the UI thread. With no subscribers, nothing happens.
    /// </summary>
    private void PublishKillEvent(GarsaliaLicenseException ex)
    {
      Task.Run(async () =>
      {
        if (OnKillAppEvent != null)
        {
          OnKillAppEvent(this, ex);
        }
      });
    }

    #region Public member functions

    /// <summary>
    /// Returns false when the library call fails, leaving maintenanceDate as the caller passed it.
    /// Unlike the methods below, the date is not truncated to midnight.
    /// </summary>
    public bool GarsaliaGetLicenseMaintenance(ref DateTime maintenanceDate)
    {
      bool ok = false;
      this.ShaferError = this.oShafer.GetMaintenanceExpiryDate(ref maintenanceDate);
      if (this.ShaferError == (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
        ok = true;
      return ok;
    }

    public bool GarsaliaGetLicenseSubscription(ref DateTime subscriptionEndDate)
    {
      bool ok = false;
      string subscriptionEndDateStr = "";
      this.ShaferError = this.oShafer.GetSubscriptionExpiryDate(ref subscriptionEndDateStr);
      if (this.ShaferError == (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
      {
        // ParseExact expects a weekday name, month name, day, 24-hour time and four-digit year in
        // invariant culture. Any other shape throws FormatException to the caller. The time part
        // is then dropped by .Date.
        DateTime ttd = DateTime.ParseExact(subscriptionEndDateStr, "ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture);
        subscriptionEndDate = ttd.Date;
        ok = true;
      }
      return ok;
    }

    /// <summary>
    /// Same parsing rules as the subscription date. LicenseLeaseCheck uses the result to decide
    /// whether an offline lease has run out.
    /// </summary>
    public bool GarsaliaGetLicenseLease(ref DateTime leaseEndDate)
    {
      bool retval = false; ;
      string endDateStr = "";
      this.ShaferError = this.oShafer.GetLeaseExpiryDate(ref endDateStr);
      if (this.ShaferError == (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
      {
        DateTime ttd = DateTime.ParseExact(endDateStr, "ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture);
        leaseEndDate = ttd.Date;
        retval = true;
      }
      return retval;
    }

    /// <summary>
    /// Same parsing rules as the subscription date. GetLicenseExpirationDate uses it for trial
    /// licenses.
    /// </summary>
    public bool GarsaliaGetLicenseTrialEndDate(ref DateTime trialEndDate)
    {
      bool retval = false;
      string trialEndDateStr = "";
      this.ShaferError = this.oShafer.GetTrialExpiryDate(ref trialEndDateStr);
      if (this.ShaferError == (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
      {
        DateTime ttd = DateTime.ParseExact(trialEndDateStr, "ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture);
        trialEndDate = ttd.Date;
        retval = true;
      }
      return retval;
    }

    /// <summary>
    /// Ends the licensing session. The order matters: a concurrent seat is returned while the
    /// library session is still open, then ApplicationEnd closes the session, the init flag is
    /// cleared, folder permissions are widened, and the remote-session slot is released.
    /// </summary>
    public bool GarsaliaLicenseShutdown()
    {
      // True only when a concurrent seat was actually handed back to the server. An ApplicationEnd
      // failure other than the two tolerated codes turns the result to false.
      bool retval = CheckAndReturnConcurrentLicense();

      string appkeyDetails = "";
      int rc = this.oShafer.ApplicationEnd(appkeyDetails);
      // -1080: Unable to determine the cause of the error. "APPLICATION STOP" appears to have already been called for this "session".
      // -1079: Invalid Pre-requisite State. A pre-requisite condition is not met. Please check that you have acquired the license and try again.
      if (rc != (int)(Shafer.ErrorCodes.RETURN_SUCCESS) && rc != -1079 && rc != -1080)
        retval = false;

      // Forces the next GarsaliaLicenseCheck to run oShafer.init again.
      bLibraryInitComplete = false;

      AdminGrantFullControl(); // this will allow admin to delete later
      // Releases the semaphore slot taken in IsExecutionAllowed, if one was held.
      CleanupRemoteExecutionTracking();
      return retval;
    }

    /// <summary>
    /// Returns the license to the server and then updates the local state to match. It needs an
    /// internet connection, which is checked first, and throws GarsaliaLicenseInternetException
    /// otherwise.
    /// </summary>
    public void GarsaliaReturnLicense(string licenseCode)
    {
      int LicenseStatus;

      // check if internet is present
      this.ShaferError = this.oShafer.TestInternetConnection2();
      if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
      {
        string msg = Strings.No_internet_connection_available__could_not_return_license_to_server_;
        _logger.Warn("GarsaliaReturnLicense: " + msg);
        throw new GarsaliaLicenseInternetException(msg, this.ShaferError);
      }

      LicenseStatus = 0;
      // The status is read before ReturnLicense because returning the license changes it. Its
      // return code is overwritten on the next line and not checked.
      this.ShaferError = this.oShafer.GetLicenseStatus(ref LicenseStatus);

      // On failure, nothing local has changed yet, because the file and the cleanup steps only run
      // after success.
      this.ShaferError = this.oShafer.ReturnLicense(licenseCode);

      if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
      {
        string sdkErrorString = GetSdkErrorString(this.ShaferError);
        _logger.Warn("GarsaliaReturnLicense: " + sdkErrorString);

        throw new GarsaliaLicenseException(sdkErrorString, this.ShaferError);
      }

      // For a concurrent student status nothing more is done. For a valid studio professional
      // status the stored code becomes the literal "netseat". Every other status clears
      // License.txt and ForceClean stops the timer and wipes the license folder.
      switch (LicenseStatus)
      {
        case (int)(Shafer.LicenseStatus.CONCURRENT_LCVALID_STUDENT):
          break;
        case (int)(Shafer.LicenseStatus.STUDIO_LCVALID_PROFESSIONAL): //license code is only saved if its a netseat license
          {
            SaveLicenseCode("netseat");
          }
          break;
        default:
          {
            // clear license and Cleanup files
            SaveLicenseCode("");
            ForceClean();
          }
          break;
      }
    }

    /// <summary>
    /// Builds an offline deactivation certificate. Once the certificate exists, the local license
    /// code is cleared and the folder is wiped, so the license can no longer be used on this
    /// machine.
    /// </summary>
    public string GarsaliaGenerateOfflineLicenseDeActivationCertificate(string licenseCode)
    {
      string certificate = "";
      this.ShaferError = this.oShafer.GetDeactivationCert(licenseCode, ref certificate);
      if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
      {
        string sdkErrorString = GetSdkErrorString(this.ShaferError);
        _logger.Warn("GarsaliaGenerateOfflineLicenseDeActivationCertificate: " + sdkErrorString);
        throw new GarsaliaLicenseException(sdkErrorString, this.ShaferError);
      }

      // clear license and Cleanup files
      SaveLicenseCode("");
      // Also stops the timer and clears the init flag, so a later check has to initialize the
      // library again.
      ForceClean();

      return certificate;
    }

    /// <summary>
    /// Builds an offline activation request for licenseCode. The code is saved to License.txt only
    /// when the certificate was produced.
    /// </summary>
    public string GarsaliaGenerateOfflineLicenseActivationCertificate(string licenseCode, string registrationData)
    {
      string certificate = "";
      this.ShaferError = this.oShafer.GetActivationCert(licenseCode, ref certificate, registrationData);

      // An inactive-license result triggers a single retry after resetting local license files and
      // re-initializing the library. A second failure of any kind falls through to the exception
      // below.
      if (this.ShaferError == (int)(Shafer.ErrorCodes.PROD_LCINACTIVE))
      {
        ForceClean();
        CheckAndInitLibrary();

        this.ShaferError = this.oShafer.GetActivationCert(licenseCode, ref certificate, registrationData);
      }


      if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
      {
        string sdkErrorString = GetSdkErrorString(this.ShaferError);
        _logger.Warn("GarsaliaGenerateOfflineLicenseActivationCertificate: " + sdkErrorString);
        throw new GarsaliaLicenseException(sdkErrorString, this.ShaferError);
      }

      SaveLicenseCode(licenseCode);

      return certificate;
    }

    /// <summary>
    /// Imports the certificate returned from the offline activation. The code is saved only on
    /// success, so a failed import leaves the stored code unchanged.
    /// </summary>
    public void GarsaliaActivateOfflineCertificate(string licenseCode, string certificate)
    {
      this.ShaferError = this.oShafer.ImportActivationCert(licenseCode, certificate);

      if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
      {
        string sdkErrorString = GetSdkErrorString(this.ShaferError);
        _logger.Warn("GarsaliaActivateOfflineCertificate: " + sdkErrorString);
        throw new GarsaliaLicenseException(sdkErrorString, this.ShaferError);
      }

      SaveLicenseCode(licenseCode);
    }

    /// <summary>
    /// Startup license check. It either returns normally with the session started and the timer
    /// running, or it throws one of the GarsaliaLicense exception types. msg carries the last
    /// status or error text from the paths that assign it.
    /// </summary>
    public void GarsaliaLicenseCheck(string licenseCode, string registrationData, DateTime currentBuildDateTime, out string msg)
    {
      int LicenseStatus = 0;
      _logger.Debug("Checking license (init'ing oshafer dll)...");

      // In a remote session only a limited number of processes may run at once. This check happens
      // before the library is touched, so a rejected process changes no license state.
      if (!IsExecutionAllowed())
      {
        msg = "The number of allowed simultaneous executions has been exceeded.";
        _logger.Info(msg);
        throw new GarsaliaLicenseRemoteSessionException(msg);
      }

      // Stored for the maintenance comparison used by the later timer and background refreshes.
      this.lastKnownBuildDateTime = currentBuildDateTime;
      // Throws when the library file is missing or init fails, so nothing below runs without an
      // initialized library.
      CheckAndInitLibrary();
      this.ShaferError = this.oShafer.GetLicenseStatus(ref LicenseStatus);
      if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
      {
        msg = GetSdkErrorString(this.ShaferError);
        _logger.Warn("GarsaliaLicenseCheck(1): " + msg);
        throw new GarsaliaLicenseException(msg, this.ShaferError);
      }
      // only set on startup if license code is null or empty
      if (LicenseStatus == (int)Shafer.LicenseStatus.STUDIO_PROLICENSE_RETURNED && string.IsNullOrWhiteSpace(licenseCode))
        licenseCode = GetLicenseCode();

        // This test runs whether or not the returned-license branch above applied, because that if
        // has no braces and controls only the assignment after it.
        if (LicenseStatus == (int)(Shafer.LicenseStatus.CONCURRENT_LCINVALID_PROFESSIONAL_ALLOWEDACTIVATIONS_EXCEEDED))
        {
          Shafer.LicenseStatus status = (Shafer.LicenseStatus)LicenseStatus;
          msg = GetLicenseStatusString(status);
          _logger.Warn("GarsaliaLicenseCheck(2): " + msg);

          throw new GarsaliaLicenseException(msg, status); // do not want to interfere with beginAt after a return
        }

      //netseat status is 0
      if (LicenseStatus <= 0)
      {
        // A non-positive status together with a supplied or stored code means the machine has no
        // usable local license, so one is requested from the server with that code.
        if (!string.IsNullOrWhiteSpace(licenseCode))
        {
          //Setting netseat license code removes any none alphanumeric characters for checking.
          licenseCode = Regex.Replace(licenseCode, "[^a-zA-Z0-9]", "");

          // Example: a code typed with dashes or spaces is reduced to its letters and digits
          // before it is sent and saved.
          _logger.Error(String.Format("Attempting GetLicenseFromServer {0}", licenseCode));
          // GetLicenseFromServer throws on no connection, on a library error, or on a negative
          // resulting status. Execution only continues with the status it returns.
          LicenseStatus = GetLicenseFromServer(licenseCode, registrationData, out msg);
          // Saved after the server accepted the code. The exception paths above skip this step.
          SaveLicenseCode(licenseCode);
        }
        else if (LicenseStatus == (int)Shafer.LicenseStatus.CONCURRENT_LCINVALID_PROFESSIONAL
          || LicenseStatus == (int)Shafer.LicenseStatus.STUDIO_LCINVALID_PROFESSIONAL
          || LicenseStatus == (int)Shafer.LicenseStatus.CONCURRENT_LCINVALID_STUDENT
          || LicenseStatus == (int)Shafer.LicenseStatus.CONCURRENT_PROLICENSE_DELETED)
        {
          /*
            if we have expiration date is Format yyyy/MM/dd hh:mm:ss, execute this block 
            else refreshlicense and revalidate we most likely dont have one which needs refreshed 
            that block other wise we can have a new "secret" and Refresh wont work.  
          */
          if (LicenseStatus == (int)Shafer.LicenseStatus.CONCURRENT_LCINVALID_PROFESSIONAL && !HasExpirationDateExpired())
          {
            // For a concurrent-invalid status whose expiry has not passed, being offline is fatal
            // only when the offline lease has run out.
            ShaferError = this.oShafer.TestInternetConnection2();
            // GarsaliaCheckLease returns true when the lease needs refreshing, in which case msg
            // already holds the refresh instructions.
            if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS) && GarsaliaCheckLease(out msg))
            {
              _logger.Warn("GarsaliaLicenseCheck(3): " + msg);
              throw new GarsaliaLicenseLeaseException(msg);
            }
          }
          _logger.Debug(String.Format("Attempting License Refresh [1] {0}", LicenseStatus));
          // Offline, this returns false and LicenseStatus stays non-positive, so the later
          // GarsaliaCheckLicenseStatus decides whether startup fails.
          RefreshCurrentLicense(ref LicenseStatus);
        }
        else
        {
          // licensing error occurred
          if (LicenseStatus == (int)Shafer.LicenseStatus.CONCURRENT_LCINVALID_STUDENT_WEBCHECKINERROR)//as called out in sfhafer help this code is not being set.
          {
            // test connectivity
            this.ShaferError = this.oShafer.TestInternetConnection2();
            // For the web-check-in error status, no connection throws an internet exception. With
            // a connection, control falls through to the "no license code" exception below.
            if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
            {
              msg = Strings.No_internet_connection_available__please_activate_manually;
              _logger.Warn("GarsaliaLicenseCheck(4): " + msg);
              throw new GarsaliaLicenseInternetException(msg);
            }
            //Test won't be needed if LicenseStatus code is ever changed CONCURRENT_LCINVALID_STUDENT_WEBCHECKINERROR is used.
          }

          else
          {
            // A status with a known text throws that text. When GetLicenseStatusString returns
            // blank, control reaches the generic "no license code" exception.
            Shafer.LicenseStatus status = (Shafer.LicenseStatus)LicenseStatus;
            msg = GetLicenseStatusString(status);
            if (!string.IsNullOrWhiteSpace(msg))
            {
              _logger.Warn("GarsaliaLicenseCheck(5): " + msg);
              throw new GarsaliaLicenseException(msg, status);
            }
          }

          // Reached only when there is no license code, the status is not one of the refreshable
          // invalid states, and no more specific exception was thrown above.
          msg = Strings.No_license_code_specified_;
          _logger.Error("GarsaliaLicenseCheck(6): " + msg);

          throw new GarsaliaLicenseException(msg, LicenseStatus);
        }
      }
      else
      {
        // A valid status is still refreshed when the expiry cannot be read or has passed, since
        // HasExpirationDateExpired treats unknown as expired.
        if (HasExpirationDateExpired())
        {
          _logger.Debug("Attempting License Refresh [2]");
          RefreshCurrentLicense(ref LicenseStatus);
        }
      }

      // check license status and type
      GarsaliaCheckLicenseStatus(LicenseStatus, currentBuildDateTime, out msg);

      // Rewrites License.txt with the code resolved by SerialNumber. A code the library knew but
      // the file lacked is stored for the next start.
      SaveLicenseCode(this.SerialNumber);
      Assembly exe = GetType().Assembly;
      CultureInfo ci = CultureInfo.InstalledUICulture;
      // The privacy flag works out as follows. If the license suppresses analytics, the flag is
      // ON. If it does not suppress them and the machine opted out, the flag is also ON. Otherwise
      // it is OFF. A demo license turns ON back to OFF.
      bool suppressAnalytics = IsGarsaliaSuppressAnalytics();
      bool bVal = IsUserAnalyticsOptIn();
      Shafer.PrivacyValues PrivacySetting = suppressAnalytics ? Shafer.PrivacyValues.ON : Shafer.PrivacyValues.OFF;

      if (!suppressAnalytics && !bVal)
      {
        PrivacySetting = Shafer.PrivacyValues.ON;
      }

      //SetPrivacy for demo users
      if (IsGarsaliaDemoLicense())
      {
        //Demo licenses are considered trial licenses.
        if (PrivacySetting == Shafer.PrivacyValues.ON)
          PrivacySetting = Shafer.PrivacyValues.OFF;
      }

      // SetPrivacy and GetPrivacy failures are only logged at debug level and do not stop startup.
      this.ShaferError = this.oShafer.SetPrivacy(PrivacySetting);
      if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
      {
        msg = GetSdkErrorString(this.ShaferError);
        string sdkErrorString = "SetPrivacy Failed: " + msg;
        _logger.Debug(sdkErrorString);
      }

      this.ShaferError = this.oShafer.GetPrivacy();
      if (this.ShaferError < 0)
      {
        msg = GetSdkErrorString(this.ShaferError);
        string sdkErrorString = "GetPrivacy Failed: " + msg;
        _logger.Debug(sdkErrorString);
      }

      AssemblyName assembly = Assembly.GetEntryAssembly().GetName();

      string appIdVersion, appvi, appkeyDetails;
      appIdVersion = String.Format("{0}.{1}.{2}", assembly.Version.Major, assembly.Version.Minor, assembly.Version.Build);
      appvi = assembly.Version.ToString();

      // Mode - For Floating Licenses: Trial/Activated. For Hardlock: Red/White/Unknown, for Web mode: Unknown.
      appkeyDetails = "";
      // The session mode is "Trial" only for a valid studio trial status. Codes -1079 and -1080,
      // which the comments below describe as a missing precondition or an already stopped session,
      // are tolerated like success.
      this.ShaferError = this.oShafer.ApplicationStart(appkeyDetails, ci.Name, appIdVersion, "ENT", appvi, LicenseStatus == (int)Shafer.LicenseStatus.STUDIO_LCVALID_TRIAL ? "Trial" : "Activated");
      if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS)
        && this.ShaferError != -1079 // Invalid Pre-requisite State. A pre-requisite condition is not met. Please check that you have acquired the license and try again.
        && this.ShaferError != -1080) // Unable to determine the cause of the error. "APPLICATION STOP" appears to have already been called for this "session".
      {
        msg = GetSdkErrorString(this.ShaferError);
        _logger.Warn(msg);

        throw new GarsaliaLicenseException(msg, this.ShaferError);
      }

      // Started without awaiting. Any later failure reaches the application only through
      // OnKillAppEvent.
      RefreshCurrentLicenseAsync();
      // The periodic check begins only after a fully successful startup. Calling
      // GarsaliaLicenseCheck again does not start a second timer.
      if (!this.timer.Enabled)
        this.timer.Start();
    }

    /// <summary>
    /// Checks that the license Dll exists at the installation folder and throws an exception if it doesn't.
    /// Otherwise, it initializes the library once.
    /// </summary>
    /// <returns></returns>
    public bool CheckAndInitLibrary()
    {
      string sAppDir = "";
      // In unit tests the base directory is used, because the entry assembly there is the test
      // runner rather than the application.
      if (Globals.InUnitTest)
      {
        sAppDir = AppDomain.CurrentDomain.BaseDirectory;
      }
      else
      {
        sAppDir = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
      }

      // The file check runs on every call, even after initialization, so a removed library file is
      // detected on each license check.
      string licensePath = System.IO.Path.Combine(sAppDir, "ShaferFilechck.dll");
      if (!File.Exists(licensePath))
      {
        _logger.Error(String.Format("ShaferFilechck.dll not found! {0}", licensePath));
        throw new GarsaliaLicenseException("License DLL Not Found!");
      }

      // The init flag is static, so only the first successful call per process, or the first after
      // shutdown or ForceClean, actually initializes the library.
      if (!bLibraryInitComplete)
      {
        // if Admin, try to create root folder
        // to allow all non admin access to Nalpeironfolder. because even with elevated rights we are still get unauthorizedaccess exception
        if (IsElevatedUser() || IsAdminGroup())
        {
          try
          {
            //creating folders for making write/readable with proper user permissions.
            _ = new CommonApplicationData("New River Kinematics", "SA2", "Nalpeiron", true);
          }
          catch (Exception ex)
          {
            _logger.Error("CheckAndInitLibrary CommonApplicationData Folder Exception: " + ex.Message);
          }
        }

        // A log level from the current user's registry, clamped to 0 through 5, is passed to the
        // library.
        int loggingLevel = GetUserLicenseLoggingLevel();

        this.ShaferError = this.oShafer.init(CustomerID, ProductID,
                          SecurityConstantX, SecurityConstantY, SecurityConstantZ, loggingLevel);

        if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
        {
          string sdkErrorString = GetSdkErrorString(this.ShaferError);
          _logger.Error("CheckAndInitLibrary failed: " + sdkErrorString);
          // try to force clean, because even after application exit it can remain locked
          this.oShafer.ApplicationEndNSL();
          // After a failed init, the session is ended and the license folder is wiped, apart from
          // .log files and the saved code. The next attempt then starts from clean files.
          CleanupLicenseFiles();

          throw new GarsaliaLicenseException(sdkErrorString, this.ShaferError);
        }

        // Run before the flag is set. Failures inside it are logged rather than thrown, so they
        // never block initialization.
        AdminGrantFullControl();

        bLibraryInitComplete = true;
      }

      return bLibraryInitComplete;
    }

    public int GarsaliaGetCloudLibraryVersion(out string version)
    {
      // With the library not initialized, this returns RETURN_NOT_INITED and version stays null,
      // without calling into the library.
      int rc = (int)Shafer.ErrorCodes.RETURN_NOT_INITED;
      version = null;
      if (bLibraryInitComplete)
      {
        rc = this.oShafer.GetCloudLibraryVersion(out version);
      }
      return rc;
    }

    /// <summary>
    /// This method attempts to revoke a license from a webserver and ignores any
    /// errors that result.
    /// </summary>
    /// <returns>
    /// True = return license succeeded.
    /// False = no license returned or deactivation error occurred.
    /// </returns>
    private bool CheckAndReturnConcurrentLicense()
    {
      // return license if Concurrentcheckin license type
      bool retval = false;
      int licenseStatus = 0;

      // The return code is ignored. If the call fails, licenseStatus stays 0, which matches
      // neither concurrent-valid status, so nothing is returned.
      int rc = this.oShafer.GetLicenseStatus(ref licenseStatus);

      // Only a valid concurrent professional or student license holds a server seat that can be
      // freed. Every other type keeps its local license through shutdown.
      if ((licenseStatus == (int)(Shafer.LicenseStatus.CONCURRENT_LCVALID_PROFESSIONAL))
        || (licenseStatus == (int)(Shafer.LicenseStatus.CONCURRENT_LCVALID_STUDENT)))
      {
        // free seat if concurrent license
        string strLicenseCode = this.SerialNumber;

        // Offline, the seat is not freed and the method quietly returns false.
        this.ShaferError = this.oShafer.TestInternetConnection2();
        if (this.ShaferError == (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
        {
          // return license
          this.ShaferError = this.oShafer.ReturnLicense(strLicenseCode);
          if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
          {
            string sdkErrorString = GetSdkErrorString(this.ShaferError);
            _logger.Error(sdkErrorString);
          }
          else
          {
            retval = true;
          }
        }
      }

      return retval;
    }

    /// <summary>
    /// Reports an exception code and description to the library with an empty license code. Returns
    /// true only on the library success code.
    /// </summary>
    public bool GarsaliaException(string exceptionCode, string description)
    {
      bool retval = false;
      string licenseCode = "";
      this.ShaferError = this.oShafer.Exception(licenseCode, exceptionCode, description);
      if (this.ShaferError == (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
        retval = true;

      return retval;
    }

    /// <summary>
    /// Forwards a key and value pair to the library's custom analytics call. Returns true only on
    /// the library success code.
    /// </summary>
    public bool GarsaliaCustomAnalytics(string key, string analyticData)
    {
      bool retval = false;
      this.ShaferError = this.oShafer.CustomAnalytics(key, analyticData);
      if (this.ShaferError == (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
        retval = true;

      return retval;
    }

    /// <summary>
    /// The result depends only on isAvailable. A failed call leaves it at 0, so any library error
    /// reads as "not available" rather than throwing.
    /// </summary>
    public bool IsGarsaliaFeatureAvailable(string featureName)
    {
      bool retval = false;
      int isAvailable = 0;

      this.ShaferError = this.oShafer.GetFeatureStatus(featureName, ref isAvailable);
      if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS) && this.ShaferError != (int)Shafer.ErrorCodes.INTERNAL_ASSERT)
      {
        string sdkErrorString = GetSdkErrorString(this.ShaferError);
      }

      if (isAvailable == 1) retval = true;

      return retval;
    }

    public bool GarsaliaFeatureBegin(string featureName, out uint featureTransactionId)
    {
      bool retval = true;
      uint licenseKeyDetailsID = 0;
      string licenseCode = "";

      // The empty license code lets the library use the active license. The returned details id
      // must be passed back to GarsaliaFeatureEnd for the same feature.
      this.ShaferError = this.oShafer.FeatureStart(licenseCode, featureName, ref licenseKeyDetailsID);
      if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS)
        && this.ShaferError != -1079 // Invalid Pre-requisite State. A pre-requisite condition is not met. Please check that you have acquired the license and try again.
        && this.ShaferError != -1080) // Unable to determine the cause of the error. "APPLICATION STOP" appears to have already been called for this "session".
      {
        string sdkErrorString = GetSdkErrorString(this.ShaferError);

        retval = false;
      }

      // Assigned even on failure, in which case it is 0.
      featureTransactionId = licenseKeyDetailsID;

      return retval;
    }

    /// <summary>
    /// Closes the feature transaction opened by GarsaliaFeatureBegin. Codes -1079 and -1080 count
    /// as success, as at session start.
    /// </summary>
    public bool GarsaliaFeatureEnd(string featureName, uint featureTransactionId)
    {
      bool retval = true;
      string licenseCode = "";

      this.ShaferError = this.oShafer.FeatureEnd(licenseCode, featureName, featureTransactionId);
      if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS)
        && this.ShaferError != -1079 // Invalid Pre-requisite State. A pre-requisite condition is not met. Please check that you have acquired the license and try again.
        && this.ShaferError != -1080)  // Unable to determine the cause of the error. "APPLICATION STOP" appears to have already been called for this "session".
      {
        string sdkErrorString = GetSdkErrorString(this.ShaferError);

        retval = false;
      }
      return retval;
    }

    /// <summary>
    /// Reads a license-defined field as a flag, following the rules in
    /// GarsaliaGetLicenseUserDefinedFieldAsBoolean.
    /// </summary>
    public bool IsGarsaliaBlockCloud()
    {
      return (GarsaliaGetLicenseUserDefinedFieldAsBoolean("BKCL"));
    }

    public bool IsGarsaliaDemoLicense()
    {
      return (GarsaliaGetLicenseUserDefinedFieldAsBoolean("DemoUseOnly"));
    }

    public bool IsGarsaliaSuppressAnalytics()
    {
      return (GarsaliaGetLicenseUserDefinedFieldAsBoolean("SuppressAnalytics"));
    }

    /// <summary>
    /// Reads a machine-wide registry flag. Opt-in is the default whenever the key is missing or the
    /// value is not a DWORD.
    /// </summary>
    public bool IsUserAnalyticsOptIn()
    {
      bool retval = true; // opt-in by default
      Microsoft.Win32.RegistryKey permKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\\\Hexagon\\\\SA2"); ;
      if (permKey != null)
      {
        //Microsoft recommends to use GetValueKind before GetValue but that would most likely
        //result in duplicate Value retrieval and casting from UTF-8 to Unicode doesn't hurt either.
        int? optin = permKey.GetValue("AnalyticsOptIn", 1, Microsoft.Win32.RegistryValueOptions.None) as int?;

        // Only an integer value of exactly 0 opts out. A string "0" arrives as a non-integer, the
        // as-cast yields null, and the user stays opted in.
        if (optin == 0)
          retval = false;

        permKey.Close();
      }

      return retval;
    }

    /// <summary>
    /// Reads the library log level from the current user's registry hive and returns 0 when the key
    /// or a DWORD value is missing.
    /// </summary>
    public int GetUserLicenseLoggingLevel()
    {
      int iloggingLevel = 0;
      Microsoft.Win32.RegistryKey permKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\\\New River Kinematics\\\\SA2");
      if (permKey != null)
      {
        //Microsoft recommends to use GetValueKind before GetValue but that would most likely
        //result in duplicate Value retrieval and casting from UTF-8 to Unicode doesn't hurt either.
        int? loggingLevel = permKey.GetValue("LicenseLogLevel", 0, Microsoft.Win32.RegistryValueOptions.None) as int?;

        if (loggingLevel.HasValue)
        {
          // Values outside 0 to 5 become 0. Example: 7 gives 0, and 3 is kept.
          iloggingLevel = loggingLevel.Value;

          // The value needs to be between 0 - 5,,, allowed range (0= disabled, 1=error, 2=warn, 3=info 4=verbose 5=trace
          if (iloggingLevel < 0 || iloggingLevel > 5)
            iloggingLevel = 0;

        }

        permKey.Close();
      }

      return iloggingLevel;
    }

    /// <summary>
    /// A field counts as true only if it exists and parses as an integer above zero. Example: "1"
    /// or "12" gives true, while "0", "-1", "yes" or a missing field gives false.
    /// </summary>
    public bool GarsaliaGetLicenseUserDefinedFieldAsBoolean(string agilityName)
    {
      bool bval = false;
      string sval;
      if (GarsaliaGetLicenseUserDefinedField(agilityName, out sval))
      {
        int count = 0;
        if (Int32.TryParse(sval, out count))
        {
          bval = (count > 0) ? true : false;
        }
      }
      return bval;
    }
    public bool GarsaliaGetLicenseUserDefinedField(string agilityName, out string agilityValue)
    {
      bool retval = false;
      agilityValue = "";
      // A failed lookup returns false with agilityValue left as an empty string.
      this.ShaferError = this.oShafer.GetAAFieldValue(agilityName, ref agilityValue);
      if (this.ShaferError == (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
        retval = true;

      return retval;
    }

    #endregion
    /// <summary>
    /// Runs a fresh connection test through the library on each read, so it can block on the
    /// network.
    /// </summary>
    public bool HasInternetConnection
    {
      get { return this.oShafer.TestInternetConnection2() == (int)(Shafer.ErrorCodes.RETURN_SUCCESS); }
    }

    /// <summary>
    /// Null when the license type is unknown or the date for that type cannot be read.
    /// </summary>
    public DateTime? ExpirationDate
    {
      get
      {
        LicenseType licenseType;
        if (GetCurrentLicenseType(out licenseType))
        {
          DateTime expirationDate = new DateTime();
          if (GetLicenseExpirationDate(licenseType, ref expirationDate))
            return expirationDate;
        }
        return null;
      }
    }

    /// <summary>
    /// Returns UnknownLicense whenever GetCurrentLicenseType fails, because the out value is set to
    /// that first.
    /// </summary>
    public LicenseType CurrentLicenseType
    {
      get
      {
        LicenseType licenseType;
        GetCurrentLicenseType(out licenseType);
        return licenseType;
      }
    }

    /// <summary>
    /// Prefers the code stored in License.txt and falls back to the library's own code. Any
    /// exception gives whatever value was reached so far, possibly empty.
    /// </summary>
    public string SerialNumber
    {
      get
      {
        string licenseCode = "";
        try
        {
          licenseCode = GetLicenseCode();
          // in weird case where the licensecode file is empty or has unprintable characters even a invalid license code 
          // would be better. (-417) OEM_ACTIVATION_CERTIFICATE_INVALID or some other invalid characters error

          if (string.IsNullOrWhiteSpace(licenseCode) || !licenseCode.All(Char.IsLetterOrDigit))
          {
            // A stored value containing anything other than letters or digits is replaced,
            // including a trailing newline. The library's answer is returned whether or not that
            // call succeeds.
            this.ShaferError = this.oShafer
                                        .GetLicenseCode(ref licenseCode);
          }

        }
        catch (Exception _)
        { }

        return licenseCode;
      }
    }

    #region Helper functions.

    /// <summary>
    /// Returns true unless a known license type has a readable date that passes its check. An
    /// unknown type or an unreadable date therefore counts as expired, which makes the callers
    /// refresh.
    /// </summary>
    private bool HasExpirationDateExpired()
    {
      bool status = true;

      LicenseType licenseType;
      if (GetCurrentLicenseType(out licenseType))
      {
        DateTime expirationDate = new DateTime();
        if (GetLicenseExpirationDate(licenseType, ref expirationDate))
        {
          status = !ValidateLicenseExpirationDate(licenseType, expirationDate);
        }
      }

      return status;
    }

    /// <summary>
    /// Maps the library's product license type onto LicenseType. The returned bool is true only for
    /// the undefined, trial, perpetual and subscription mappings.
    /// </summary>
    private bool GetCurrentLicenseType(out LicenseType licenseType)
    {
      bool retval = false;
      licenseType = LicenseType.UnknownLicense;
      uint prodLicenseType = 0;
      uint prodActivationType = 0;
      // If the call fails, the method returns false with UnknownLicense.
      this.ShaferError = this.oShafer.GetLicenseInfo(ref prodLicenseType, ref prodActivationType);
      if (this.ShaferError == (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
      {
        // Get Product license 
        int prodRTN = (int)Shafer.GetLicenseType(prodLicenseType);
        int activationRTN = (int)Shafer.GetActivationType(prodActivationType);

        retval = true;

        // Common
        switch (prodLicenseType)
        {
          // An undefined type still returns true, and GetLicenseExpirationDate then finds no date
          // for UnknownLicense.
          case (uint)(Shafer.LicenseStatus.GENERIC_UNDEFINED):
            licenseType = LicenseType.UnknownLicense;
            break;
          case (uint)(Shafer.LicenseStatus.STUDIO_LCVALID_TRIAL):
            licenseType = LicenseType.TrialLicense;
            break;
          case (uint)(Shafer.LicenseStatus.GENERIC_MAINTENANCEVALID):
          case (uint)(Shafer.LicenseStatus.GENERIC_NON_PROFIT):
            licenseType = LicenseType.PerpetualLicense;
            break;
          case (uint)(Shafer.LicenseStatus.GENERIC_SUBSCRIPTIONVALID):
          case (uint)(Shafer.LicenseStatus.WEBCHECKIN_VALID_SUBSCRIPTION):
            licenseType = LicenseType.SubscriptionLicense;
            break;
          // USB licenses and every unlisted type return false, which sends
          // GarsaliaCheckLicenseStatus to its "unable to identify" exception.
          case (uint)(Shafer.LicenseStatus.USB_LICENSE_VALID):
            licenseType = LicenseType.UnknownLicense;
            retval = false;
            break;
          case (uint)(Shafer.LicenseStatus.dUSB_LICENSE_VALID):
            licenseType = LicenseType.UnknownLicense;
            retval = false;
            break;
          default:
            licenseType = LicenseType.UnknownLicense;
            retval = false;
            break;
        }
      }

      return retval;
    }

    private bool GetLicenseExpirationDate(LicenseType licenseType, ref DateTime expirationDate)
    {
      bool retval = false;

      // UnknownLicense matches no case and gives false, so no date lookup is made.
      switch (licenseType)
      {
        case LicenseType.TrialLicense:
          {
            retval = GarsaliaGetLicenseTrialEndDate(ref expirationDate);
          }
          break;
        case LicenseType.PerpetualLicense:
          {
            retval = GarsaliaGetLicenseMaintenance(ref expirationDate);
          }
          break;
        case LicenseType.SubscriptionLicense:
          {
            retval = GarsaliaGetLicenseSubscription(ref expirationDate);
          }
          break;
      }

      return retval;
    }

    /// <summary>
    /// Chooses the expiry rule by type. The status messages the checks produce are discarded here,
    /// and an unknown type gives false.
    /// </summary>
    private bool ValidateLicenseExpirationDate(LicenseType licenseType, DateTime expirationDate)
    {
      bool retval = false;
      string msg = "";
      switch (licenseType)
      {
        case LicenseType.TrialLicense:
          {
            retval = LicenseTrialCheck(expirationDate, out msg);
          }
          break;
        case LicenseType.PerpetualLicense:
          {
            // Perpetual licenses are judged against the build date of the running product, not
            // today. Maintenance only has to outlast the build.
            retval = LicenseMaintenanceCheck(expirationDate, this.lastKnownBuildDateTime, out msg); ;
          }
          break;
        case LicenseType.SubscriptionLicense:
          {
            retval = LicenseSubscriptionCheck(expirationDate, out msg);
          }
          break;
      }

      return retval;
    }

    // used before starting app to check for expired lease
    private bool GarsaliaCheckLease(out string licenseStatusMsg)
    {
      // Returns true only when a lease date can be read and that lease has run out, and msg then
      // explains what the user must do.
      bool retval = false;
      licenseStatusMsg = "";

      DateTime leaseEndDate = new DateTime();

      if (GarsaliaGetLicenseLease(ref leaseEndDate))
      {
        if (LicenseLeaseCheck(leaseEndDate, out licenseStatusMsg))
          retval = true;
      }

      return retval;
    }

    /// <summary>
    /// Throws for any negative status, choosing a more specific exception type for expired
    /// subscriptions, inactive licenses and exceeded activations. Zero and positive values return
    /// without action.
    /// </summary>
    private void InvalidLicenseStatusCheck(Shafer.LicenseStatus licStatus)
    {
      if ((int)licStatus < 0)
      {
        string msg = GetLicenseStatusString(licStatus);

        switch (licStatus)
        {
          case Shafer.LicenseStatus.PROD_SUBSCRIPTION_EXPIRED:
            {
              throw new GarsaliaLicenseSubscriptionException(msg);
            }

          case Shafer.LicenseStatus.PROD_LCINACTIVE:
            {
              throw new GarsaliaLicenseInactiveException(msg);
            }

          case Shafer.LicenseStatus.PROD_ALLOWED_ACTIVATIONS_EXCEEDED:
            {
              throw new GarsaliaLicenseActivationsExceededException(msg);
            }

          default:
            {
              throw new GarsaliaLicenseException(msg, licStatus);
            }
        }
      }
    }

    /// <summary>
    /// Throws unless the current license type and its expiry date can be read and the date passes
    /// the rule for that type. On success, licenseStatusMsg holds the type and the expiry date.
    /// </summary>
    private void GarsaliaCheckLicenseStatus(int LicenseStatus, DateTime currentBuildDateTime, out string licenseStatusMsg)
    {
      licenseStatusMsg = "";

      // Status 0 is logged here but InvalidLicenseStatusCheck lets it through, so a zero status
      // still reaches the type and expiry checks.
      if (LicenseStatus <= 0)
      {
        Shafer.LicenseStatus status = (Shafer.LicenseStatus)LicenseStatus;
        string msg = GetLicenseStatusString(status);
        _logger.Warn("GarsaliaCheckLicenseStatus: " + msg);

        this.InvalidLicenseStatusCheck(status);
      }

      LicenseType licenseType;
      if (GetCurrentLicenseType(out licenseType))
      {
        DateTime expirationDate = new DateTime();
        if (GetLicenseExpirationDate(licenseType, ref expirationDate))
        {
          // For example, a subscription whose end date was yesterday gives false here and throws
          // GarsaliaLicenseSubscriptionException below.
          bool status = ValidateLicenseExpirationDate(licenseType, expirationDate);

          switch (licenseType)
          {
            case LicenseType.TrialLicense:
              {
                licenseStatusMsg += "IN TRIAL.";
                if (!status)
                {
                  _logger.Warn("Trial License has Expired");
                  throw new GarsaliaLicenseException("Trial License has Expired.");
                }
              }
              break;
            case LicenseType.PerpetualLicense:
              {
                licenseStatusMsg += "ACTIVATED PERPETUAL LICENSE.";
                if (!status)
                {
                  _logger.Warn("Maintenance has expired, unable to run this product version.");
                  throw new GarsaliaLicenseMaintenanceException("Maintenance has expired, unable to run this product version.");
                }
              }
              break;
            case LicenseType.SubscriptionLicense:
              {
                licenseStatusMsg += "SUBSCRIPTION LICENSE.";
                if (!status)
                {
                  _logger.Warn("Subscription has expired, unable to run this product.");
                  throw new GarsaliaLicenseSubscriptionException("Subscription has expired, unable to run this product.");
                }
              }
              break;
          }

          // The only path that returns normally. Each path that cannot establish a type or date
          // ends in one of the two exceptions below.
          licenseStatusMsg += "  ";
          licenseStatusMsg += "License Expires on " + expirationDate.ToString();
          return; // end of success! enjoy.
        }

        // license expiration dates unknown.
        _logger.Warn("Unable to acquire license expiration information.");
        throw new GarsaliaLicenseException("Unable to acquire license expiration information.");
      }

      // license type unknown.
      _logger.Warn("Unable to identify current license type.");
      throw new GarsaliaLicenseException("Unable to identify current license type.");
    }


    /// <summary>
    /// Returns true when maintenance ends on or after currentBuildDateTime, with a warning added
    /// when it ends within 60 days of today.
    /// </summary>
    private bool LicenseMaintenanceCheck(DateTime maintenanceDateTime, DateTime currentBuildDateTime, out string licenseStatusMsg)
    {
      bool retval = false;
      licenseStatusMsg = "";

      if (maintenanceDateTime >= currentBuildDateTime)
      {
        licenseStatusMsg = licenseStatusMsg + "Maintenance Expires " + maintenanceDateTime.ToString();

        TimeSpan secondsToWarning = new TimeSpan(60, 0, 0, 0);
        // Example: maintenance ends 30 days from today, so diff.Days is 30, which lies within the
        // 60-day window and adds a "30 days" warning. A date already in the past but after the
        // build still passes, with no warning, because diff.Days is negative.
        TimeSpan diff = maintenanceDateTime.Subtract(System.DateTime.Today);

        if (diff.Days >= 0 && diff <= secondsToWarning)
        {
          licenseStatusMsg = licenseStatusMsg + Strings.WARNING__Maintenance_Expires_in_ + diff.Days.ToString() + " days!";
        }

        retval = true;
      }
      else
      {
        licenseStatusMsg = licenseStatusMsg + Strings.Your_Maintenance_Expired_on_ + maintenanceDateTime.ToString();
      }

      return retval;
    }

    /// <summary>
    /// Compares against the current time. An end date truncated to midnight therefore fails from
    /// the first moment of that day.
    /// </summary>
    private bool LicenseSubscriptionCheck(DateTime subscriptionDateTime, out string licenseStatusMsg)
    {
      bool retval = false;
      licenseStatusMsg = "";
      DateTime currDateTime = System.DateTime.Now;

      licenseStatusMsg = licenseStatusMsg + Strings.Subscription_Expires_ + subscriptionDateTime.ToString();

      // Example: the end date is today at 00:00 and it is now midday, so the comparison is false
      // and the subscription counts as expired.
      if (subscriptionDateTime >= currDateTime)
      {
        TimeSpan secondsToWarning = new TimeSpan(60, 0, 0, 0);
        TimeSpan diff = subscriptionDateTime.Subtract(System.DateTime.Today);
        if (diff.Days >= 0 && diff <= secondsToWarning)
        {
          licenseStatusMsg = licenseStatusMsg + Strings.WARNING__Subscription_Expires_in_ + diff.Days.ToString() + " days!";
        }

        retval = true;
      }


      return retval;
    }

    /// <summary>
    /// The returned true means the lease must be refreshed. Whole days are counted from today's
    /// midnight.
    /// </summary>
    private bool LicenseLeaseCheck(DateTime leaseDateTime, out string licenseStatusMsg)
    {
      bool retval = false;

      licenseStatusMsg = "";

      TimeSpan leaseDaysLeft = leaseDateTime.Subtract(System.DateTime.Today);

      // Example: a lease ending today gives 0 days and true, while a lease ending tomorrow gives 1
      // day and false.
      if (leaseDaysLeft.Days <= 0)
      {
        licenseStatusMsg = licenseStatusMsg + Strings.Your_License_Must_be_Refreshed_to_Continue_ + "\r\n";
        licenseStatusMsg = licenseStatusMsg + Strings.Internet_Connectivity_Required_ + "\r\n";
        licenseStatusMsg = licenseStatusMsg + Strings.Restart_the_application_with_an_Internet_Connection_ + "\r\n";
        retval = true;
      }

      return retval;
    }

    /// <summary>
    /// Same rule as LicenseSubscriptionCheck, including expiry from the first moment of the end
    /// date and the 60-day warning window.
    /// </summary>
    private bool LicenseTrialCheck(DateTime trialDateTime, out string licenseStatusMsg)
    {
      bool retval = false;
      DateTime currDateTime = System.DateTime.Now;

      licenseStatusMsg = "";

      licenseStatusMsg = licenseStatusMsg + Strings.Trial_Expires_ + trialDateTime.ToString();

      if (trialDateTime >= currDateTime)
      {
        TimeSpan secondsToWarning = new TimeSpan(60, 0, 0, 0);
        TimeSpan diff = trialDateTime.Subtract(System.DateTime.Today);
        if (diff.Days >= 0 && diff <= secondsToWarning)
        {
          licenseStatusMsg = licenseStatusMsg + Strings.WARNING__Trial_Expires_in_ + diff.Days.ToString() + " days!";
        }

        retval = true;
      }

      return retval;
    }


    private Task<int> RefreshCurrentLicenseAsync()
    {
      // Runs a refresh and status check on the thread pool. The different catches set exit codes
      // -215, -216 and -217, while an internet exception is swallowed. The task result is the last
      // status read, or 0 when nothing was read.
      return Task<int>.Run(() =>
      {
        int LicenseStatus = 0;
        try
        {
          if (RefreshCurrentLicense(ref LicenseStatus))
          {
            string errmsg = "";

            GarsaliaCheckLicenseStatus(LicenseStatus, lastKnownBuildDateTime, out errmsg);

            string logmsg = "RefreshCurrentLicenseAsync success: ";
            logmsg += errmsg;
            _logger.Debug(logmsg);
          }
          else
          {
            _logger.Debug("RefreshCurrentLicenseAsync failed to refresh due to possible lack of internet connection or license server issues.");
          }
        }
        catch (GarsaliaLicenseMaintenanceException ex)
        {
          _logger.Fatal(ex.Message);
          _logger.Error("Environment.Exit() in NalpeironLicenseWrapper");
          Environment.ExitCode = -215;
          PublishKillEvent(ex);
        }
        catch (GarsaliaLicenseSubscriptionException ex)
        {
          _logger.Fatal(ex.Message);
          _logger.Error("Environment.Exit() in NalpeironLicenseWrapper");
          Environment.ExitCode = -216;
          PublishKillEvent(ex);
        }
        catch (GarsaliaLicenseInternetException)
        {
          //do nothing here because silent failure is intended. 
        }
        catch (GarsaliaLicenseException ex)
        {
          _logger.Fatal(ex.Message);
          _logger.Error("Environment.Exit() in NalpeironLicenseWrapper");
          Environment.ExitCode = -217;
          PublishKillEvent(ex);
        }

        return LicenseStatus;
      });
    }

    /// <summary>
    /// Fetches a fresh license with the current serial number. It returns false without throwing
    /// when offline or when GetLicense fails, and true once a new status has been read into
    /// licenseStatus.
    /// </summary>
    private bool RefreshCurrentLicense(ref int licenseStatus)
    {
      bool retval = false;
      string msg;
      // Offline, the method returns false at once and licenseStatus keeps the caller's value.
      int rc = this.oShafer.TestInternetConnection2();
      if (rc == (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
      {
        string licenseCode = "";
        licenseCode = this.SerialNumber;

        // Having a connection but no code at all is treated as "activation required", which
        // callers cannot get past by retrying.
        if (!string.IsNullOrWhiteSpace(licenseCode))
        {
          rc = this.oShafer.GetLicense(licenseCode, null);

          if (rc == (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
          {
            rc = this.oShafer.GetLicenseStatus(ref licenseStatus);
            if (rc != (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
            {
              msg = GetSdkErrorString(rc);
              _logger.Warn("RefreshCurrentLicense: " + msg);
              throw new GarsaliaLicenseException(msg, rc);
            }

            // A non-positive status is only logged here. The caller decides whether it is fatal,
            // usually through GarsaliaCheckLicenseStatus.
            if (licenseStatus <= 0)
            {
              Shafer.LicenseStatus status = (Shafer.LicenseStatus)licenseStatus;
              msg = GetLicenseStatusString(status);
              _logger.Warn("RefreshCurrentLicense: " + msg);
            }

            retval = true;
          }
          else
          {
            msg = GetSdkErrorString(rc);
            _logger.Warn("RefreshCurrentLicense: " + msg);
          }
        }
        else
        {
          msg = Strings.No_active_license_code_acquired;
          _logger.Error("RefreshCurrentLicense: " + msg);
          throw new GarsaliaLicenseActivationRequiredException(msg);
        }
      }

      return retval;
    }

    /// <summary>
    /// Online activation with a license code. It throws on no connection, on a library error or on
    /// a negative status, and otherwise returns the resulting status, with msg set to that status's
    /// text.
    /// </summary>
    public int GetLicenseFromServer(string licenseCode, string registrationData, out string msg)
    {
      int LicenseStatus = 0;

      // test connectivity
      this.ShaferError = this.oShafer.TestInternetConnection2();
      if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
      {
        msg = Strings.No_internet_connection_available__please_activate_manually;
        _logger.Warn("GetLicenseFromServer: " + msg);
        throw new GarsaliaLicenseInternetException(msg);
      }

      // Blank registration data is passed as null rather than as an empty string.
      if (!string.IsNullOrWhiteSpace(registrationData))
      {
        ShaferError = this.oShafer.GetLicense(licenseCode, registrationData);
      }
      else
      {
        ShaferError = this.oShafer.GetLicense(licenseCode, null);
      }
      if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
      {
        msg = GetSdkErrorString(this.ShaferError);
        _logger.Warn("GetLicenseFromServer: " + msg);
        throw new GarsaliaLicenseException(msg, this.ShaferError);
      }

      this.ShaferError = this.oShafer.GetLicenseStatus(ref LicenseStatus);
      if (this.ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
      {
        msg = GetSdkErrorString(this.ShaferError);
        _logger.Warn("GetLicenseFromServer: " + msg);
        throw new GarsaliaLicenseException(msg, this.ShaferError);
      }

      Shafer.LicenseStatus status = (Shafer.LicenseStatus)LicenseStatus;
      msg = this.GetLicenseStatusString(status);
      // Zero is only logged. InvalidLicenseStatusCheck throws only for negative values.
      if (LicenseStatus <= 0)
      {
        _logger.Warn("GetLicenseFromServer: " + msg);
        this.InvalidLicenseStatusCheck(status);
      }

      return LicenseStatus;
    }

    /// <summary>
    /// Takes the library's enum text and, when that text is just the enum member's own name, asks
    /// the library for a fuller message instead.
    /// </summary>
    private string GetSdkErrorString(int ShaferError)
    {
      Shafer.ErrorCodes errorCode = (Shafer.ErrorCodes)ShaferError;
      string sdkErrorString = "";
      sdkErrorString = Shafer.ToStringEnums(errorCode);
      // An undefined numeric code also matches, since its enum name is the number itself, so those
      // codes get the library's message as well.
      if (string.Compare(errorCode.ToString(), sdkErrorString, StringComparison.OrdinalIgnoreCase) == 0)
      {
        Shafer.GetErrorMessage((int)errorCode, ref sdkErrorString);
      }

      return sdkErrorString;
    }

    /// <summary>
    /// Returns the library's text for the status. GarsaliaLicenseCheck treats a blank result as "no
    /// specific message".
    /// </summary>
    private string GetLicenseStatusString(Shafer.LicenseStatus licenseStatus)
    {
      string msg = Shafer.ToStringEnums(licenseStatus);

      return msg;
    }

    private DateTime RetrieveLinkerTimestamp()
    {
      string filePath = System.Reflection.Assembly.GetEntryAssembly().Location;
      const int c_PeHeaderOffset = 60;
      const int c_LinkerTimestampOffset = 8;

      byte[] b = new byte[2048];
      Stream s = null;

      try
      {
        s = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        s.Read(b, 0, 2048);
      }
      finally
      {
        if (s != null)
        {
          s.Close();
        }
      }

      int i = BitConverter.ToInt32(b, c_PeHeaderOffset);
      int secondsSince1970 = BitConverter.ToInt32(b, i + c_LinkerTimestampOffset);
      DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
      dt = dt.AddSeconds(secondsSince1970);
      dt = dt.ToLocalTime();
      return dt;
    }

    // to have a baseline to get the user & system LicenseDirectory path to use
    private string GetLicenseCode()
    {
      // Missing or unreadable files give an empty string. The contents are returned as they are,
      // so a trailing newline stays and SerialNumber then falls back to the library.
      string licenseCode = "";
      string sLicenseFile = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
          "\\New River Kinematics\\SA2\\Nalpeiron\\";

      sLicenseFile += "License.txt";

      if (File.Exists(sLicenseFile))
      {
        try
        {
          licenseCode = File.ReadAllText(sLicenseFile);
        }
        catch (Exception)
        {
        }
      }

      return licenseCode;
    }

    /// <summary>
    /// Overwrites License.txt with the given text, where an empty string clears it. Any failure,
    /// such as a missing folder or denied access, is ignored.
    /// </summary>
    private void SaveLicenseCode(string LicenseCode)
    {
      string sLicenseFile = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
          "\\New River Kinematics\\SA2\\Nalpeiron\\";

      sLicenseFile += "License.txt";

      try
      {
        File.WriteAllText(sLicenseFile, LicenseCode);
      }
      catch (Exception e)
      {
      }
    }

    /// <summary>
    /// Full local reset. The timer is stopped first so a tick cannot use the session while it is
    /// ended, the library is marked uninitialized, and the license folder is wiped except for logs
    /// and the saved code.
    /// </summary>
    private void ForceClean()
    {
      this.timer.Stop();
      this.oShafer.ApplicationEndNSL();
      bLibraryInitComplete = false;
      CleanupLicenseFiles();
    }

    /// <summary>
    /// True when the current Windows token is in the Administrator role, which normally requires an
    /// elevated process.
    /// </summary>
    private bool IsElevatedUser()
    {
      // not in Impersonation here.
      var identity = WindowsIdentity.GetCurrent();
      var principal = new WindowsPrincipal(identity); // Service Principal?

      // Just in case... Administrator role
      return principal.IsInRole(WindowsBuiltInRole.Administrator);
    }

    /// <summary>
    /// Looks for a claim whose value is the built-in Administrators group SID. With UAC this can be
    /// true even when the token is not elevated.
    /// </summary>
    private bool IsAdminGroup()
    {
      var identity = WindowsIdentity.GetCurrent();
      var principal = new WindowsPrincipal(identity);

      bool result = false;

      // check for group
      Claim groupClaim = ((ClaimsPrincipal)principal).Claims
          .SingleOrDefault(x => x.Value == "S-1-5-32-544");

      // SingleOrDefault throws if more than one claim carries that value.
      if (groupClaim != null) result = true;

      return result;
    }

    /// <summary>
    /// For an admin, adds an allow-full-control rule for the world SID to every file directly
    /// inside the license folder, so that non-admin users can read and replace them later.
    /// Subfolders are not touched, and any failure is only logged.
    /// </summary>
    private void AdminGrantFullControl()
    {
      // Admin can grant full control, it will then grant read/write access of "Nalpeires" program folder.  
      // This however is only good for one folder if any others are used in the future which are automatically created with write
      // but not read access, they will have to be manually added as it is already done in the NalpeironCreator 
      try
      {
        bool bAdmin = IsElevatedUser();
        bool bAdminGroup = IsAdminGroup();

        // If admin or in administrator group
        if (bAdmin || bAdminGroup)
        {
          // A missing folder makes GetFiles throw, which the catch below logs.
          DirectoryInfo directoryInfo = new DirectoryInfo(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                  "\\New River Kinematics\\SA2\\Nalpeiron\\");

          //get everyone identity
          FileSystemAccessRule accessRule = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow);

          // get all files in directory
          foreach (var file in directoryInfo.GetFiles())
          {
            //get file info
            DirectoryInfo fInfo = new DirectoryInfo(file.FullName);

            //get access control on file
            DirectorySecurity access = fInfo.GetAccessControl();

            //add FullControl persmissions to file
            access.AddAccessRule(accessRule);

            //set new access control to file
            fInfo.SetAccessControl(access);
          }
        }
      }
      catch (Exception e)
      {
        _logger.Error("AdminGrantFullControl Exception: " + e.Message);
      }
    }

    /// <summary>
    /// Deletes every file in the license folder except .log files, including License.txt. The code
    /// read beforehand is then written back, so the saved code survives the wipe.
    /// </summary>
    private void CleanupLicenseFiles()
    {
      // cleanup shafer folder
      string licenseCode = GetLicenseCode();

      DirectoryInfo directoryInfo = new DirectoryInfo(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
              "\\New River Kinematics\\SA2\\Nalpeiron\\");
      // Unlike AdminGrantFullControl, a missing folder makes this throw to the caller.
      foreach (var file in directoryInfo.GetFiles())
      {
        string ext = file.Extension;
        if (string.Compare(file.Extension, ".log", StringComparison.OrdinalIgnoreCase) != 0)
        {
          try
          {
            file.Delete();
          }
          catch (Exception e)
          {
            _logger.Error("CleanupLicenseFiles exception: " + e.Message);
          }
        }
      }

      // do we need to restore license.txt file?
      if (!string.IsNullOrWhiteSpace(licenseCode))
      {
        // A blank code is not restored, so License.txt stays deleted.
        SaveLicenseCode(licenseCode);
      }
    }
    #endregion

    /// <summary>
    /// The library result is logged before its error code is checked. Any failure throws, and
    /// otherwise the machine counts as virtual when the flag is nonzero.
    /// </summary>
    public bool IsRunningVM()
    {
      UInt32 isVirtualMachine = 0;
      string hypervisor = "";
      ShaferError = this.oShafer.NSLGetVMInfo(ref isVirtualMachine, ref hypervisor);
      string msg = isVirtualMachine.ToString() + " [ " + hypervisor + " ]";
      _logger.Info("IsRunningVM: " + msg);
      if (ShaferError != (int)(Shafer.ErrorCodes.RETURN_SUCCESS))
      {
        msg = GetSdkErrorString(ShaferError);
        _logger.Warn("IsRunningVM: " + msg);
        throw new GarsaliaLicenseException(msg, ShaferError);
      }
      return isVirtualMachine > 0;
    }

    public bool IsRemoteSession()
    {
      // A nonzero result from GetSystemMetrics for this index is treated as running in a remote
      // session.
      return GetSystemMetrics(0x1000) != 0;
    }

    /// <summary>
    /// Outside a remote session this always returns true. Inside one it tries, without waiting, to
    /// take one of the slots of a Global named semaphore shared by all sessions on the machine.
    /// </summary>
    protected bool IsExecutionAllowed()
    {
      bool allowed = true;
      if (IsRemoteSession())
      {
        if (LimitRemoteExecutions == null)
        {
          var semName = @"Global\InspireRemoteExecutions";
          // The semaphore is opened if another process already created it, otherwise created with
          // 2 free slots out of 2, so at most two remote-session processes pass this check at
          // once.
          if (Semaphore.TryOpenExisting(semName, out LimitRemoteExecutions) == false)
          {
            bool semCreated;
            LimitRemoteExecutions = new Semaphore(2, 2, semName, out semCreated);
          }
        }
        // WaitOne(0) returns immediately. A true result keeps the slot until
        // CleanupRemoteExecutionTracking releases it at shutdown.
        allowed = LimitRemoteExecutions.WaitOne(0);

        string msg = "Remote Session Execution Allowed Status: " + allowed.ToString();
        _logger.Info(msg);

        // Clearing the reference means CleanupRemoteExecutionTracking will not release a slot this
        // process never took.
        if (!allowed)
        {
          // Get rid of semaphore because we are maxed out.  ones in use are good.
          LimitRemoteExecutions = null;
        }
      }

      return allowed;
    }

    /// <summary>
    /// Releases the single slot taken by IsExecutionAllowed. It does nothing when no semaphore is
    /// held.
    /// </summary>
    protected void CleanupRemoteExecutionTracking()
    {
      LimitRemoteExecutions?.Release();
    }

  }

}
