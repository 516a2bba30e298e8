/*
 * Runs the startup license check and sends license failures into the activation wizard.
 * CheckProductLicense either only initialises the library or calls the license check. On a license
 * exception it puts the failure on the shared UserInfoViewModel, shows the
 * ActivationShellViewModel and returns that view model's Activated flag.
 * GetMessageFromLicenseException turns exception types and codes into localized text for this path
 * and for the wizard. The library's kill-app event reuses the same route at runtime, and
 * WarnOfUpcomingExpirations uses a persisted threshold so each expiry window is announced once.
 */
using Prism.Events;
using GARSALIA.Licensing;
using System;
using System.Composition;
using System.Threading.Tasks;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Managers;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.UI;
using UI.Settings.Base;
using UI.Licensing;
using UI.Licensing.ViewModels;
using UI.Localization;
using UI.Settings;
using GARSALIA.Logging;

namespace SA
{
    /// <summary>
    /// Exported as a shared part, so one instance holds the single kill-app subscription.
    /// </summary>
    [Export(typeof(ILicensingManager)), Shared]
    public class AppLicenseManager : GarsaliaLightVmBase, ILicensingManager
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(AppLicenseManager));

        /// <summary>
        /// UserInfoViewModel's manual activation command copies this to the clipboard ahead of the
        /// offline certificate.
        /// </summary>
        public static string ActivationURL = "http://www.activationportal.me/selfservice/activation.aspx?Type=1&cid=YOUR_CUSTOMER_ID&pid=YOUR_PRODUCT_ID&lang=en-US";
        public static string DeactivationURL = "http://www.activationportal.me/selfservice/deactivation.aspx?Type=2&cid=YOUR_CUSTOMER_ID&pid=YOUR_PRODUCT_ID&lang=en-US";

        private readonly LicenseDataService _licenseDataService;
        IGarsaliaLicensing _licenseService;

        [ImportingConstructor]
        public AppLicenseManager(IGarsaliaLicensing service, LicenseDataService dataService)
        {
            _licenseService = service;
            // The license service holds this handler, and through it this instance, until
            // OnDispose removes it.
            _licenseService.OnKillAppEvent += OnKillAppEvent;

            _licenseDataService = dataService;
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            _licenseService.OnKillAppEvent -= OnKillAppEvent;
        }

        /// <summary>
        /// Uses initialCheck false, so an activation-required failure still gets prompt text. The
        /// failure is put on the shared wizard view model before the shell is shown through
        /// IDispatcher.BeginInvoke.
        /// </summary>
        private async void OnKillAppEvent(object sender, GarsaliaLicenseException ex)
        {
            var exMsg = GetMessageFromLicenseException(ex);
            Injector.GetInstance<UserInfoViewModel>().SetInfoOnLicenseActivationFailure(ex, exMsg);

            await Injector.GetInstance<IDispatcher>().BeginInvoke(async () =>
            {
                var vm = Injector.GetInstance<ActivationShellViewModel>();
                await vm.Show();
            });
        }

        /// <summary>
        /// With fennoVanConnected, only the library is initialised and the local license check is
        /// skipped. Otherwise the return value is true when the check passes, false when the app is
        /// closing, and otherwise whatever the wizard sets in Activated.
        /// </summary>
        public async Task<bool> CheckProductLicense(bool fennoVanConnected)
        {
            string msg;
            bool result;
            GarsaliaLicenseException lEx = null;

            // No exception handling applies in this branch: a throw from CheckAndInitLibrary
            // reaches the caller, and a false result publishes nothing.
            if (fennoVanConnected)
            {
                logger.Info(
                    "Inspire Cloud Licensing setup for FennoVan connection configuration.");

                result = _licenseService.CheckAndInitLibrary();

                logger.Info(
                    $"Inspire Cloud Licensing Libraries Intialization Status = {result}");

                if (result)
                {
                    _licenseDataService.IsLicenseActivated = true;
                    Aggregator.GetEvent<ProductLicenseVerifiedEvent>().Publish(null);
                }

                return result;
            }

            try
            {
                // Converted to local time, the same form the wizard passes to the check.
                var buildDateTime = LicenseDataService.GetBuildDateTime().ToLocalTime();
                logger.Trace("Build Date: " + buildDateTime.ToString(System.Globalization.CultureInfo.InvariantCulture));

                // Failure is signalled only by exceptions, so reaching the next line means the
                // check passed; the out message is not used on success. Empty strings go in where
                // the wizard passes the user's license code and registration data.
                _licenseService.GarsaliaLicenseCheck(string.Empty, string.Empty, buildDateTime, out msg);

                _licenseDataService.IsLicenseActivated = true;

                // A blocked cloud still counts as a passed check; it only sends an analytics
                // signal, and a null wrapper skips it.
                if (_licenseService.IsGarsaliaBlockCloud())
                {
                    // Signal Analytics that cloud scanning has been blocked on this machine
                    GarsaliaLightVmBase.Injector.GetInstance<ILicenseAndAnalyticsWrapper>()?.SignalFeatureStart("ScanningBlocked");
                }

                Aggregator.GetEvent<ProductLicenseVerifiedEvent>().Publish(null);

                return true;
            }
            catch (GarsaliaLicenseRemoteSessionException remEx)
            {
                logger.Error("Unable to init - remote execution attempt", remEx);
                Aggregator.GetEvent<CloseSplashScreenEvent>().Publish(null);
                Injector.GetInstance<IGarsaliaMessageBoxService>().ShowError(
                    Strings.License_Error,
                    Strings.Error_checking_license_,
                    Strings.Remote_Session_license_block_
                );

                await GarsaliaLightVmBase.Notifier.FireAppEvent(AppProjectEvent.RequestApplicationClose, true);
                return false;
            }
            // this includes internet, hardlock  exceptions, obv
            catch (GarsaliaLicenseException nEx)
            {
                // Every other license failure falls through to the wizard below. With initialCheck
                // true an activation-required failure gives a null msg, so the wizard opens
                // without alert text.
                lEx = nEx;
                msg = GetMessageFromLicenseException(nEx, true);
            }
            catch (Exception ex)
            {
                // Any non-license error is fatal: the splash closes, an error box is shown, a
                // close request is raised, and the method returns false.
                logger.Error("Unable to init - problem checking license", ex);
                Aggregator.GetEvent<CloseSplashScreenEvent>().Publish(null);
                Injector.GetInstance<IGarsaliaMessageBoxService>().ShowError(
                    Strings.License_Error,
                    Strings.Error_checking_license_ ,
                    Strings.Unable_to_initialize_Inspire__n_nPlease_contact_support_if_this_problem_persists_ 
                );

                await GarsaliaLightVmBase.Notifier.FireAppEvent(AppProjectEvent.RequestApplicationClose, true);
                return false;
            }

            Aggregator.GetEvent<CloseSplashScreenEvent>().Publish(null);

            // The shared instance: the same one the wizard displays and its activate command
            // updates.
            var userInfo = Injector.GetInstance<UserInfoViewModel>();
            userInfo.SetInfoOnLicenseActivationFailure(lEx, msg);

            var vm = Injector.GetInstance<ActivationShellViewModel>();
            await vm.Show();

            // Activated is set true when an activation attempt starts, and Reset clears it on
            // every failure path, so true means the last attempt threw nothing.
            return userInfo.Activated;
        }

        /// <summary>
        /// Exception types are tested first in a fixed order, then error code -4018, then
        /// license-code validity, then error-code validity; the first match wins. initialCheck only
        /// affects the activation-required case, where it returns null instead of a prompt.
        /// </summary>
        public static string GetMessageFromLicenseException(GarsaliaLicenseException ex, bool initialCheck = false)
        {
            string msg;

            if (ex is GarsaliaLicenseActivationRequiredException)
            {
                msg = initialCheck
                    ? null
                    : Strings.No_license_available___License_data_required_from_user_;
            }
            else if (ex is GarsaliaLicenseMaintenanceException)
            {
                msg = Strings.Perpetual_license_period_has_expired_;
            }
            else if (ex is GarsaliaLicenseSubscriptionException)
            {
                msg = Strings.License_subscription_period_has_expired_;
            }
            else if (ex is GarsaliaLicenseLeaseException)
            {
                msg = Strings.Offline_for_an_extended_period_of_time___Please_go_online_so_that_we_can_renew_the_lease_for_the_specified_license_;
            }
            else if (ex is GarsaliaLicenseActivationsExceededException)
            {
                msg = Strings.Attempted_new_activation_that_exceeds_allowed_limit_for_license_specified_;
            }
            else if (ex is GarsaliaLicenseInactiveException)
            {
                msg = Strings.License_has_been_deactivated_;
            }
            else if (ex is GarsaliaLicenseRemoteSessionException)
            {
                msg = Strings.Remote_Session_license_block_;
            }
            else if (ex.ErrorCode == -4018)
            {
                // Example: an exception of none of the listed types with ErrorCode -4018 gives the
                // process-lock text, a space, then "-4018".
                msg = Strings.cant_activate_process_lock_message +" " + ex.ErrorCode ;
            }
            else if (!ex.IsValidLicenseCode())
            {
                // Tested before the error code, so an invalid license code is reported even when
                // the error code is valid.
                msg = Strings.License_Invalid__ + ex.LicenseCode; 
            }
            else if (ex.IsValidErrorCode())
            {
                msg = Strings.License_Error__ + ex.ErrorCode; 
            }
            else
            {
                msg = Strings.General_license_error___Please_contact_customer_support_ + " " + ex.LicenseCode; 
            }

            return msg;
        }

        /// <summary>
        /// Shows at most one dialog per call, and only when CheckLicenseStatus sets Notify; that
        /// call may also save the warning threshold.
        /// </summary>
        public void WarnOfUpcomingExpirations()
        {
            LicenseStatus ls = CheckLicenseStatus();

            if (ls.Notify)
            {
                IGarsaliaMessageBoxService garsaliaMsgService = GarsaliaLightVmBase.Injector.GetInstance<IGarsaliaMessageBoxService>();

                GarsaliaMessageBox msg;

                // Zero means less than 24 hours remain or, because TimeSpan.Days truncates toward
                // zero, expiry passed less than a day ago.
                if(ls.DaysLeftBeforeExpiration == 0)
                {
                    msg = new GarsaliaMessageBox
                    {
                        Title = Strings.License_Expiration_Warning,
                        Header = Strings.Your_software_license_will_expire_soon_,
                        Message = Strings.Your_software_license_will_expire_in_less_than_a_day___Please_contact_your_support_representative_to_extend_your_maintenance_and_continue_receiving_updates_,
                        IconResource = "ShieldWithLockIcon",
                        DefaultButton = UI.Interfaces.Dialogs.DialogButton.Ok,
                        RightButton = UI.Interfaces.Dialogs.DialogButton.Ok,
                        RightButtonShortcut = 'o'
                    };
                }
                else if (ls.DaysLeftBeforeExpiration < 0)
                {
                    msg = new GarsaliaMessageBox
                    {
                        Title= Strings.License_Expiration_Warning,
                        Header = Strings.Your_software_license_has_expired_,
                        Message = string.Format(Strings.Your_software_license_expired_on__0____Please_contact_your_support_representative_to_extend_your_maintenance_and_continue_receiving_updates_, ls.LicenseExpirationDate.ToString("d")),
                        IconResource = "ShieldWithLockIcon",
                        DefaultButton = UI.Interfaces.Dialogs.DialogButton.Ok,
                        RightButton = UI.Interfaces.Dialogs.DialogButton.Ok,
                        RightButtonShortcut = 'o'
                    };
                }
                else
                {
                    // Example: 7 days gives "7" and the suffix "s"; 1 day gives an empty suffix.
                    msg = new GarsaliaMessageBox
                    {
                        Title = Strings.License_Expiration_Warning,
                        Header = Strings.Your_software_license_will_expire_soon_,
                        Message = string.Format(Strings.Your_software_license_will_expire_in__0__day_1____2____Please_contact_your_support_representative_to_extend_your_maintenance_and_continue_receiving_updates_, ls.DaysLeftBeforeExpiration, ls.DaysLeftBeforeExpiration > 1 ? "s" : "", ls.LicenseExpirationDate.ToString("d")),
                        IconResource = "ShieldWithLockIcon",
                        DefaultButton = UI.Interfaces.Dialogs.DialogButton.Ok,
                        RightButton = UI.Interfaces.Dialogs.DialogButton.Ok,
                        RightButtonShortcut = 'o'
                    };
                }

                msg.Location = GarsaliaMessageBox.StartupLocation.CenterScreen;

                garsaliaMsgService.ShowCustom(msg);
            }
        }

        /// <summary>
        /// With no expiration date or an unknown license type, Notify stays false and every field
        /// except LicenseType keeps its default.
        /// </summary>
        private LicenseStatus CheckLicenseStatus()
        {
            LicenseStatus result = new LicenseStatus();
            result.Notify = false;
            result.LicenseType = _licenseService.CurrentLicenseType;

            if (_licenseService.ExpirationDate.HasValue && (_licenseService.CurrentLicenseType != NalpeironLicenseWrapper.LicenseType.UnknownLicense))
            {
                DateTime licenseExpirationDate = _licenseService.ExpirationDate.Value;
                TimeSpan timeSpanOfLastDayOfLicense;
                // Days truncates toward zero: 36 hours left gives 1, 10 hours past gives 0, 30
                // hours past gives -1.
                timeSpanOfLastDayOfLicense = licenseExpirationDate - DateTime.UtcNow;
                result.LicenseExpirationDate = licenseExpirationDate;
                result.DaysLeftBeforeExpiration = timeSpanOfLastDayOfLicense.Days;

                // Ascending window edges: each pair (previous, current] forms one window, and 60
                // is the outer limit for any warning.
                int[] thresholds = new int[] { 0, 7, 15, 30, 60 } ;
                if (result.DaysLeftBeforeExpiration <= thresholds[thresholds.Length-1])
                {
                    if (result.DaysLeftBeforeExpiration < 1)
                    {
                        //Already expired, barf
                        if (_licenseService.CurrentLicenseType == NalpeironLicenseWrapper.LicenseType.SubscriptionLicense)
                        {
                            // Expired subscriptions warn only on days that are multiples of 15 (0,
                            // -15, -30, ...). They return before the threshold logic, so nothing
                            // is saved for them.
                            if (result.DaysLeftBeforeExpiration % 15 == 0)
                            {
                                result.Notify = true;
                            }
                            return result; //We want this to return before checking subscription renewal, since by definition we cannot renew a subscription license, only the Mangement Add-On
                        }

                        // Any other expired license type warns on every call, and the loop below
                        // is skipped because Notify is already true.
                        result.Notify = true;
                    }
                    for (int i = 1; !result.Notify && (i < thresholds.Length); i++)
                    {
                        // Example: 10 days left falls in (7, 15], so the window is 15; any value
                        // from 1 to 60 matches exactly one window.
                        if ((result.DaysLeftBeforeExpiration > thresholds[i - 1]) && (result.DaysLeftBeforeExpiration <= thresholds[i]))
                        {
                            // The stored value is the smallest window already announced, so each
                            // window warns once as the days count down. With stored 30 and 10 days
                            // left, the call warns and stores 15; a later call at 9 days stays
                            // silent.
                            if (OverwriteSettingsProfile<ApplicationSettings>.Instance.LicenseWarningThreshold <= thresholds[i])
                            {
                                break; //Already gave user the message for this threshold
                            }

                            //We can notify
                            result.Notify = true;
                            OverwriteSettingsProfile<ApplicationSettings>.Instance.LicenseWarningThreshold = thresholds[i];
                            OverwriteSettingsProfile<ApplicationSettings>.Save();
                            break;
                        }
                    }
                }
                else
                {
                    // More than 60 days left resets the stored threshold to int.MaxValue, so every
                    // window warns again the next time expiry approaches. The settings are saved
                    // only when the value actually changes.
                    if (OverwriteSettingsProfile<ApplicationSettings>.Instance.LicenseWarningThreshold != int.MaxValue)
                    {
                        OverwriteSettingsProfile<ApplicationSettings>.Instance.LicenseWarningThreshold = int.MaxValue; //By design
                        OverwriteSettingsProfile<ApplicationSettings>.Save();
                    }
                }
            }

            return result;
        }
    }

    internal class LicenseStatus
    {
        internal bool Notify { get; set; }
        internal DateTime LicenseExpirationDate { get; set; }
        internal int DaysLeftBeforeExpiration { get; set; }
        internal NalpeironLicenseWrapper.LicenseType LicenseType { get; set; }
    }
}
