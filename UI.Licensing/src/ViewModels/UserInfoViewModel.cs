/*
 * Backs the first wizard page, which collects user details and activates the license either online
 * or through an offline certificate. The online path checks that all five fields are filled. It
 * then prepares the data service on a worker thread, writes the data to disk and runs the license
 * check. Success moves to the Successful step, and a failure becomes alert text through
 * SetInfoOnLicenseActivationFailure. AppLicenseManager calls that same method on this shared
 * instance and reads Activated after the wizard closes.
 */
using GARSALIA.Licensing;
using Prism.Commands;
using System;
using System.Composition;
using System.Threading.Tasks;
using System.Windows.Input;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.UI;
using UI.Injection;
using UI.Localization;
using SA;

namespace UI.Licensing.ViewModels
{
    [Export]
    [Shared]
    public class UserInfoViewModel : WizardViewModelBase
    {
        private static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger(nameof(UserInfoViewModel));

        readonly LicenseDataService _licenseDataService;
        readonly IGarsaliaLicensing _licenseService;

        /// <summary>
        /// Filled from disk by Init; both activation commands hand this object to the data service.
        /// </summary>
        public LicenseData LicenseData { get; set; } = new LicenseData();

        DelegateCommand _onActivate;
        bool _noInternet;
        string _alertTitle;
        string _alertMessage;
        bool _checking;

        [ImportingConstructor]
        public UserInfoViewModel(IGarsaliaLicensing service, LicenseDataService dataService)
        {
            _licenseService = service;
            _licenseDataService = dataService;
        }

        public bool NoInternet
        {
            get => _noInternet;
            set
            {
                if (value == _noInternet) return;
                _noInternet = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Plain property with no change notification; AppLicenseManager reads it after the wizard
        /// closes.
        /// </summary>
        public bool Activated { get; set; } = false;

        public ICommand OnActivate
        {
            // Built once and cached, so OnIsValidChanged can raise CanExecuteChanged on the same
            // instance.
            get =>
                _onActivate ?? (_onActivate = new DelegateCommand(() =>
                {
                    // ReSharper disable PossibleNullReferenceException
                    if (string.IsNullOrWhiteSpace(LicenseData.SerialNumber) ||
                        string.IsNullOrWhiteSpace(LicenseData.Company) ||
                        string.IsNullOrWhiteSpace(LicenseData.Email) ||
                        string.IsNullOrWhiteSpace(LicenseData.FullName) ||
                        string.IsNullOrWhiteSpace(LicenseData.Phone))
                    {
                        // Only the title is set here; an earlier AlertMessage is left as it was.
                        AlertTitle = Strings.All_fields_are_required_;
                        return;
                    }

                    // Clears the previous attempt's alerts and Activated before a new attempt.
                    Reset();

                    Checking = true;

                    // Not awaited: the command returns at once, Checking shows progress, and the
                    // finally block always clears it.
                    Task.Run(() =>
                    {
                        // The steps run in order: prepare, save to disk, then check. The entered
                        // data is therefore saved even when the check throws. Activated is set
                        // before the check, and any failure clears it through Reset.
                        try
                        {
                            // the caller reads this to decide whether activation succeeded
                            Activated = true;

                            // fill in the last bit of missed data before attempting activation
                            _licenseDataService.OnPrepareForActivation(LicenseData);

                            // store this to disk so it can be retrieved, or offline activation can be accomplished next time
                            LicenseDataService.WriteToDisk(LicenseData);

                            // where the magic happens, CheckLicense *should* init the license if it succeeds
                            _licenseService.GarsaliaLicenseCheck(_licenseDataService.LicenseCode, _licenseDataService.RegistrationData,
                                LicenseDataService.GetBuildDateTime().ToLocalTime(), out var message);

                            logger.Debug(
                                $"License check passed for new user with message: {message}");

                            // Reached only when GarsaliaLicenseCheck throws nothing; the out message
                            // is logged, not checked.
                            _licenseDataService.IsLicenseActivated = true;

                            // Only this path leaves the page; the failure paths stay on UserInfo
                            // with alert text.
                            CurrentStep = Step.Successful;
                        }
                        catch (GarsaliaLicenseException e)
                        {
                            Reset();

                            // initialCheck defaults to false, so activation-required failures get
                            // a message here.
                            var msg = AppLicenseManager.GetMessageFromLicenseException(e);
                            SetInfoOnLicenseActivationFailure(e, msg);
                        }
                        catch (Exception e)
                        {
                            Reset();

                            logger.Error($"License activation failed for new user", e);
                            // Non-license errors show only a generic title; the exception itself
                            // goes only to the log.
                            AlertTitle = Strings.Cannot_Activate_License;
                        }
                        finally
                        {
                            Checking = false;
                        }
                    });
                    // ReSharper restore PossibleNullReferenceException
                }));
        }

        /// <summary>
        /// A null exception matches no type and leaves NoInternet false, so msg alone becomes the
        /// title. Types are compared exactly, so subclasses of these exceptions take the general
        /// path. Expired licenses get a fixed title with msg as the message; otherwise msg becomes
        /// the title only when none is set. A serial number already known to the library is copied
        /// into the form.
        /// </summary>
        public void SetInfoOnLicenseActivationFailure(GarsaliaLicenseException licenseException, string msg)
        {
            var eType = licenseException?.GetType();
            if (typeof(GarsaliaLicenseMaintenanceException) == eType
                || typeof(GarsaliaLicenseLeaseException) == eType
                || typeof(GarsaliaLicenseSubscriptionException) == eType)
            {
                AlertTitle = Strings.Expired_License;
                AlertMessage = msg;
            }

            var serialNumber = _licenseService.SerialNumber;
            if (!string.IsNullOrWhiteSpace(serialNumber))
            {
                LicenseData.SerialNumber = serialNumber;
            }

            if (string.IsNullOrWhiteSpace(AlertTitle))
            {
                AlertTitle = msg;
            }

            // Checked last, so the internet case overrides both alert texts.
            NoInternet = typeof(GarsaliaLicenseInternetException) == eType;
            if (NoInternet)
            {
                AlertTitle = Strings.Cannot_Activate_License;
                AlertMessage = Strings.Unable_to_connect_to_the_internet_;
            }
        }

        public void Reset()
        {
            Activated = false;
            Checking = false;
            AlertTitle = null;
            AlertMessage = null;
        }

        public void Init()
        {
            // Fills the existing LicenseData in place, so the property change is raised by hand to
            // make bindings read it again.
            LicenseDataService.ReadFromDisk(LicenseData);
            RaisePropertyChanged(nameof(LicenseData));
        }

        public ICommand OnManual
        {
            // A new command is built on each get.
            get =>
                new DelegateCommand(() =>
                {
                    // fill in the last bit of missed data before attempting activation
                    _licenseDataService.OnPrepareForActivation(LicenseData);
                    try
                    {
                        _licenseDataService.ActivationRequestCertificate =
                            _licenseService.GarsaliaGenerateOfflineLicenseActivationCertificate(_licenseDataService.LicenseCode,
                                _licenseDataService.RegistrationData);
                    }
                    finally
                    {
                        // to make things as quick as possible
                        if (_licenseDataService.ActivationRequestCertificate != null)
                        {
                            // The activation URL and the certificate are copied together,
                            // separated by a newline.
                            IoC.GetInstance<IClipboardService>().SetTextAsUnicode(
                                AppLicenseManager.ActivationURL + Environment.NewLine +
                                _licenseDataService.ActivationRequestCertificate);
                        }

                        // Runs in finally, so the manual step opens even when certificate
                        // generation throws; that exception still propagates afterwards.
                        CurrentStep = Step.ManualActivation;
                    }
                });
        }

        protected override void OnIsValidChanged()
        {
            base.OnIsValidChanged();
            // The cached command stays null until OnActivate is first read, so the null check is
            // needed.
            _onActivate?.RaiseCanExecuteChangedOnUi();
        }

        public ICommand OnCancel =>
            new DelegateCommand(() =>
            {
                // Clears the prepared activation data before the static CloseMe event closes the
                // wizard; Activated is left untouched.
                _licenseDataService.RegistrationData = null;
                _licenseDataService.LicenseCode = null;
                AllDone();
            });

        public async void FireAppCloseEvent()
        {
            await GarsaliaLightVmBase.Notifier.FireAppEvent(AppProjectEvent.RequestApplicationClose, true);
        }

        public override string Title => Strings.License_Activation;

        /// <summary>
        /// Makes this page visible when ShowWizardStep publishes UserInfo.
        /// </summary>
        protected override Step ThisStep => Step.UserInfo;

        public string AlertTitle { get => _alertTitle;
            set
            {
                // The equality guards in these setters suppress change notifications when the
                // value stays the same.
                if (value == _alertTitle) return;
                _alertTitle = value;
                RaisePropertyChanged();
            }
        }

        public string AlertMessage
        {
            get => _alertMessage;
            set
            {
                if (value == _alertMessage) return;
                _alertMessage = value;
                RaisePropertyChanged();
            }
        }

        public bool Checking { get => _checking;
            set
            {
                if (value == _checking) return;
                _checking = value;
                RaisePropertyChanged();
            }
        }
    }
}
