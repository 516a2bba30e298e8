/*
 * Backs the About window, which shows the version, the registered user and company, the serial
 * number, the expiry and the block-cloud flag. It also offers commands to show the EULA and to
 * deactivate the license. User and company come from the local registration file, which is read
 * once in the constructor. The licensing service is asked for the serial number, expiry and cloud
 * flag on every read. Deactivation returns the license and closes the application. If anything in
 * that path throws, it falls back to an offline deactivation code.
 */
using System;
using System.Composition;
using System.Reflection;
using System.Windows.Input;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Interfaces.UI;
using UI.Localization;
using GARSALIA.Licensing;
using SA;

namespace UI.Licensing.ViewModels
{
    [Export(typeof(IAboutViewModel))]
    public class AboutViewModel : ViewBoss, IAboutViewModel
    {
        ILicenseData _curUserData;
        readonly IGarsaliaLicensing _licenseService;
        readonly LicenseDataService _licenseDataService;

        [ImportingConstructor]
        public AboutViewModel(IGarsaliaLicensing licenseService, LicenseDataService dataService)
            : base(new WindowParameters(null, true, null, true, true), null, true, true, true, true, null)
        {
            _licenseService = licenseService;
            _licenseDataService = dataService;

            _curUserData = new LicenseData();
            // Fields the file lacks stay null, and ReadFromDisk swallows read errors, so
            // LicenseUser and LicenseCompany can be null.
            LicenseDataService.ReadFromDisk(_curUserData);
        }

        public string Version
        {
            get
            {
                Assembly asm = Assembly.GetEntryAssembly();
                // GetEntryAssembly returns null when the process was started from unmanaged code,
                // and the fixed string is returned in that case.
                if (asm != null)
                {
                    return asm.GetName().Version.ToString();
                }
                else
                {
                    return "1.0.0.0";
                }
            }
        }

        public string LicenseUser
        {
            get
            {
                return _curUserData.FullName;
            }
        }

        public string LicenseCompany
        {
            get
            {
                return _curUserData.Company;
            }
        }

        public string SerialNumber => _licenseService.SerialNumber;

        private bool ProbingOnly => _licenseService.IsGarsaliaBlockCloud();

        public bool ProbingOnlyVisible => ProbingOnly;

        public DateTime? ExpirationDate
        {
            get
            {
                // A null expiry from the service is shown as the current time rather than as
                // empty.
                return _licenseService.ExpirationDate ?? DateTime.Now;
            }
        }

        public ICommand ShowEula
        {
            get
            {
                return new AsyncDelegateCommand(async (_) =>
                {
                    IGarsaliaWindow parentWindow;
                    // If the window's weak reference no longer has a target, parentWindow stays
                    // null and null is passed to EulaViewModel.
                    _window.TryGetTarget(out parentWindow);

                    EulaViewModel vm = new EulaViewModel(parentWindow);
                    await vm.Show();
                });
            }
        }

        public ICommand OnDeactivate
        {
            get
            {
                return new AsyncDelegateCommand(async (_) =>
                {
                    DialogButton result = Injector.GetInstance<IGarsaliaMessageBoxService>().ShowCustom(new GarsaliaMessageBox()
                    {
                        Title = Strings.Deactivation_Warning,
                        Header = Strings.Are_you_sure_you_want_to_deactivate_your_license_,
                        Message = Strings.If_you_continue__you_will_no_longer_be_able_to_run_this_application_on_this_computer_unless_you_reactivate_your_license_,

                        IconResource = @"ExclamationIconForDialog",
                        LeftButton = DialogButton.Deactivate,
                        LeftButtonShortcut = 'D',

                        RightButton = DialogButton.Cancel,
                        RightButtonShortcut = 'C',

                        CancelButton = DialogButton.Cancel
                    });

                    // Any button other than Deactivate aborts before anything is changed,
                    // including closing the dialog, which maps to Cancel.
                    if(result != DialogButton.Deactivate)
                    {
                        // Abort deactivation.
                        return;
                    }

                    try
                    {
                        // Returns without deactivating when the unsaved-changes dialog reports
                        // false.
                        if (! await UI.BusinessLogic.UnsavedChangesHelper.ShowDialog(this.Facade))
                        {
                            return;
                        }

                        // The local registration file is deleted before the license is returned.
                        // If returning throws, the offline path below runs with the file already
                        // gone.
                        LicenseDataService.ClearInfoFromDisk();
                        _licenseService.GarsaliaReturnLicense(_licenseService.SerialNumber);

                        Injector.GetInstance<IGarsaliaMessageBoxService>().ShowCustom(new GarsaliaMessageBox()
                        {
                            Title = Strings.License_Deactivation,
                            Header = Strings.Deactivation_Successful,
                            Message = Strings.Your_Inspire_license_is_now_deactivated_,

                            IconResource = @"ShieldWithLockIcon",

                            RightButton = DialogButton.Exit,
                            RightButtonShortcut = 'x',

                            CancelButton = DialogButton.Exit,
                            DefaultButton = DialogButton.Exit
                        });

                        // This line is reached only after the license was returned and the
                        // confirmation was shown.
                        new CloseApplicationCommand().CloseTheApp();
                    }
                    catch
                    {
                        // Any exception in the try block lands here, including one from the
                        // unsaved-changes check. The offline certificate is stored on the shared
                        // data service and copied to the clipboard after the deactivation URL and
                        // a newline, ready for the user to paste.
                        string code = _licenseService.GarsaliaGenerateOfflineLicenseDeActivationCertificate(_licenseService.SerialNumber);

                        _licenseDataService.DeactivationCode = code;
                        IoC.GetInstance<IClipboardService>().SetTextAsUnicode(AppLicenseManager.DeactivationURL + Environment.NewLine + _licenseDataService.DeactivationCode);

                        await new ManualDeactivationViewModel { LicenseService = _licenseDataService }.Show();
                    }
                });
            }
        }

        public override string Title
        {
            get
            {
                return Strings.About_Inspire;
            }
        }
    }
}
