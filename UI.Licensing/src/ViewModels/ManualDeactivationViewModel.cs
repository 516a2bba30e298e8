/*
 * Backs the manual deactivation window, which shows the deactivation URL and exposes the license
 * data service that holds the offline deactivation code. The shutdown command and a forced close
 * both raise the application close request. Leaving this window therefore ends the application.
 */
using System.Composition;
using UI.BusinessLogic.ViewModels.Base;
using Prism.Commands;
using UI.Localization;
using System.Windows.Input;

namespace UI.Licensing.ViewModels
{
    public class ManualDeactivationViewModel : ViewBoss
    {
        /// <summary>
        /// Filled by property import, or handed on by the About view-model that opens this window.
        /// </summary>
        private LicenseDataService _licenseService;

        public ManualDeactivationViewModel() : base(new WindowParameters(null, true, null, true, true), null, true, true, true, true, null)
        {
        }

        /// <summary>
        /// Setting the same instance again returns early and raises no change notification.
        /// </summary>
        [Import]
        public LicenseDataService LicenseService
        {   
            get
            {
                return _licenseService;
            }

            set
            {
                if (value == _licenseService)
                    return;

                _licenseService = value;
                RaisePropertyChanged("LicenseService");
            }
        }

        public override string Title
        {
            get
            {
                return Strings.License_Deactivation;
            }
        }

        /// <summary>
        /// The base close runs first, and then the application close request is raised.
        /// </summary>
        public override void ForceClose()
        {
            base.ForceClose();
            // Closing this window also closes the whole application.
            Close();
        }

        public string DeactivationURL
        {
            get => SA.AppLicenseManager.DeactivationURL;
        }

        /// <summary>
        /// The same close request is used by both the shutdown button and ForceClose.
        /// </summary>
        void Close()
        {
            Notifier.FireAppEvent(UI.Interfaces.AppProjectEvent.RequestApplicationClose, true);
        }

        public ICommand OnShutdown
        {
            get
            {
                return new DelegateCommand(Close);
            }
        }
    }
}
