/*
 * Holds one static wizard step and one close signal shared by every wizard page view model. Each
 * page shows itself when a ShowWizardStep event names its own step.
 */
using System;
using Prism.Events;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Base;

namespace UI.Licensing.ViewModels
{
    public abstract class WizardViewModelBase: ValidationViewModelBase, IViewModelWithTitle
    {
        static Step _currentStep;

        static WizardViewModelBase()
        {
            // The no-op handlers let CloseMe and CurrentStepChanged be raised without a null
            // check, even with no subscribers.
            CloseMe = (e, s) => { };
            CurrentStepChanged = (e, s) => { };
            CurrentStep = Step.UserInfo;
        }

        public static event EventHandler CloseMe;

        protected WizardViewModelBase()
        {
            // The true argument keeps a strong reference to this subscriber. Every page receives
            // the event, but only the first assignment changes CurrentStep, so CurrentStepChanged
            // fires once per change.
            Aggregator.GetEvent<ShowWizardStep>().Subscribe(step =>
            {
                IsVisible = ThisStep == step;
                CurrentStep = step;
            }, true);
        }

        protected void AllDone()
        {
            CloseMe(this, null);
        }

        public abstract string Title { get; }

        public static event EventHandler CurrentStepChanged;
        protected abstract Step ThisStep { get; }

        bool _isVisible;
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (value == _isVisible) return;
                _isVisible = value;
                RaisePropertyChanged();
            }
        }

        public static Step CurrentStep
        {
            get => _currentStep;
            protected set
            {
                // Assigning CurrentStep directly leaves IsVisible unchanged; only ShowWizardStep
                // sets visibility here.
                if (value == CurrentStep) return;
                _currentStep = value;
                CurrentStepChanged(null, null);
            }
        }
    }
}
