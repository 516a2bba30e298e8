/*
 * Hosts the activation wizard and swaps the displayed view as the shared static wizard step
 * changes. The constructor subscribes to the static step and close events on WizardViewModelBase,
 * initialises the user-info view model, and starts on its view. When the window closes on the
 * success view, it publishes a license-verified event. Closing from any other view asks the
 * application to close.
 */
using System;
using System.Composition;
using System.Threading.Tasks;
using UI.BusinessLogic;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Localization;

namespace UI.Licensing.ViewModels
{
    [Export]
    public class ActivationShellViewModel : ViewBoss
    {
        readonly IUserInfoView _userInfoView;
        readonly IManualActivationView _manualActivationView;
        readonly IActivationSuccessfulView _activationSuccessfulView;
        object _currentView;

        [ImportingConstructor]
        public ActivationShellViewModel(
            IUserInfoView userInfoView, 
            IManualActivationView manualActivationView,
            IActivationSuccessfulView activationSuccessfulView)
            : base(new WindowParameters(null, true, null, true, true), null, true, true, true, true, null)
        {
            _activationSuccessfulView = activationSuccessfulView;
            _manualActivationView = manualActivationView;
            _userInfoView = userInfoView;

            // CloseMe is a static event, so OnCloseMe removes this handler; otherwise it would run
            // again on this closed instance the next time CloseMe is raised.
            WizardViewModelBase.CloseMe += OnCloseMe;

            WizardViewModelBase.CurrentStepChanged += (s, e) =>
            {
                // Steps other than these three leave the current view unchanged. Going back to
                // UserInfo resets its view model before the view is shown.
                switch(WizardViewModelBase.CurrentStep)
                {
                    case Step.UserInfo:
                        Injector.GetInstance<UserInfoViewModel>().Reset();
                        CurrentView = _userInfoView;
                        break;
                    case Step.ManualActivation:
                        CurrentView = _manualActivationView;
                        break;
                    case Step.Successful:
                        CurrentView = _activationSuccessfulView;
                        break;
                }
            };

            Injector.GetInstance<UserInfoViewModel>().Init();

            Aggregator.GetEvent<ShowWizardStep>().Publish(Step.UserInfo);

            // The first view is set directly here instead of through the CurrentStepChanged
            // handler.
            CurrentView = _userInfoView;
        }

        private void OnCloseMe(object sender, EventArgs e)
        {
            WizardViewModelBase.CloseMe -= OnCloseMe;
            ForceClose();
        }

        public override string Title
        {
            get
            {
                // Falls back to the generic activation title when the current view has no titled
                // view model.
                return (CurrentView as IViewWithTitle)?.ViewModel?.Title ?? Strings.Product_Activation;
            }
        }

        public override bool Closing()
        {
            // Success is judged only by which view is shown, so closing while the success view is
            // current counts as activated.
            if (!this.Successful)
            {
                FireAppCloseEvent();
            }
            else
            {
                Aggregator.GetEvent<ProductLicenseVerifiedEvent>().Publish(null);
            }

            // Closing is never refused.
            return true;
        }

        public async void FireAppCloseEvent()
        {
            await Task.Run(() => Notifier.FireAppEvent(AppProjectEvent.RequestApplicationClose, true));
        }

        public bool Successful => this.CurrentView == _activationSuccessfulView;

        public object CurrentView
        {
            get => _currentView;
            set
            {
                if (value == _currentView)
                    return;

                _currentView = value;
                RaisePropertyChanged("CurrentView");
                // Title is raised as well because it is derived from the current view.
                RaisePropertyChanged("Title");
            }
        }
    }
}
