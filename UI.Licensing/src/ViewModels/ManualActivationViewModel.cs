/*
 * Drives the manual activation step, where the user enters the activation response for the stored
 * license code. Activate passes the code and response to the licensing service and runs a license
 * check against the build date. On success it marks the license activated and moves the wizard to
 * the success step; on failure it shows an alert instead. The activate command is enabled only
 * while validation passes. Back publishes the user-info step, and Cancel requests application
 * shutdown.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Composition;
using System.Windows.Input;
using UI.BusinessLogic;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Localization;
using GARSALIA.Licensing;
using GARSALIA.Logging;
using Prism.Commands;
using SA;

namespace UI.Licensing.ViewModels
{
    [Export]
    public class ManualActivationViewModel : WizardViewModelBase
    {
        private static readonly ILogIt logger =
                    LogItFactory.Instance.GetLogger("ManualActivationViewModel");

        readonly IGarsaliaLicensing _licenseService;
        DelegateCommand _onActivate;
        string _activationResponse;
        private string _alertTitle;
        private string _alertMessage;

        [ImportingConstructor]
        public ManualActivationViewModel(IGarsaliaLicensing licenseService, LicenseDataService dataService)
        {
            _licenseService = licenseService;
            this.LicenseDataService = dataService;
        }

        public LicenseDataService LicenseDataService { get; }

        [Required(ErrorMessage = "Activation response must be provided.")]
        public string ActivationResponse
        {
            get => _activationResponse;
            set
            {
                // Null is ignored and input is trimmed, but the comparison uses the untrimmed
                // text. Entering " ABC " while "ABC" is stored still stores "ABC" and raises a
                // change.
                if (value == null || value == _activationResponse)
                    return;

                _activationResponse = value.Trim();
                RaisePropertyChanged("ActivationResponse");
            }
        }

        public override string Title
        {
            get
            {
                return Strings.Manual_License_Activation;
            }
        }

        protected override Step ThisStep
        {
            get
            {
                return Step.ManualActivation;
            }
        }

        public string AlertTitle
        {
            get => _alertTitle;
            set
            {
                if (value == _alertTitle)
                    return;

                _alertTitle = value;
                RaisePropertyChanged("AlertTitle");
            }
        }

        public string AlertMessage
        {
            get => _alertMessage;
            set
            {
                if (value == _alertMessage)
                    return;

                _alertMessage = value;
                RaisePropertyChanged("AlertMessage");
            }
        }

        public string ActivationURL
        {
            get => AppLicenseManager.ActivationURL;
        }

        public ICommand OnBack
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    Aggregator.GetEvent<ShowWizardStep>().Publish(Step.UserInfo);
                });
            }
        }

        public ICommand OnActivate
        {
            get
            {
                // The command is created once and cached so that OnIsValidChanged can refresh its
                // enabled state. The other commands are built anew on each read.
                if (_onActivate == null)
                {
                    _onActivate = new DelegateCommand(
                        /*execute*/() =>
                        {
                            try
                            {
                                string msg = null;

                                // This throws when the response is rejected, so the check and the
                                // step change below run only after the certificate is accepted.
                                _licenseService.GarsaliaActivateOfflineCertificate(this.LicenseDataService.LicenseCode, this.ActivationResponse);
                                // The build date is converted to local time before the check, and
                                // the returned message is only logged.
                                _licenseService.GarsaliaLicenseCheck("", "", LicenseDataService.GetBuildDateTime().ToLocalTime(), out msg);

                                logger.Debug("License activation succeeded with message: " + msg);

                                this.LicenseDataService.IsLicenseActivated = true;

                                // Setting the shared static step raises CurrentStepChanged, which
                                // the activation shell uses to switch to the success view.
                                WizardViewModelBase.CurrentStep = Step.Successful;
                            }
                            catch (Exception ex)
                            {
                                logger.Error("Unable to verify offline license", ex);
                                AlertTitle = Strings.Unable_to_verify_offline_license;
                                // The exception message is shown to the user as it is, and the
                                // wizard stays on this step.
                                AlertMessage = ex.Message;
                            }
                        },
                        /*predicate*/() =>
                        {
                            return IsValid;
                        });
                }

                return _onActivate;
            }
        }

        public ICommand OnCancel
        {
            get
            {
                return new DelegateCommand(FireAppCloseEvent);
            }
        }

        public async void FireAppCloseEvent()
        {
            await Notifier.FireAppEvent(UI.Interfaces.AppProjectEvent.RequestApplicationClose, true);
        }

        /// <summary>
        /// I'm only ever having one step here.
        /// </summary>
        protected override void OnIsValidChanged()
        {
            base.OnIsValidChanged();

            // The null check is needed because the command exists only after OnActivate has been
            // read once.
            _onActivate?.RaiseCanExecuteChangedOnUi();
        }
    }
}
