/*
 * Wraps one color bar provider toy for display and exposes whether that provider is currently
 * visible. The constructor asks the facade to call back once the toy has a view model. That
 * callback stores the view model and subscribes to its visibility events, so that IsVisible change
 * notifications follow the provider. Equality and hashing use only the toy, so two infos for the
 * same toy count as duplicates in sets.
 */
using GARSALIA.Data.Framework;
using System;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Managers
{
    public class ColorbarVisibilityInfo : GarsaliaLightVmBase, IDisposable
    {
        private IProvideColorizationSettingsViewModel _colorizationProviderVm;

        public readonly Toy ColorbarProvider;

        public IProvideColorizationSettingsViewModel ColorizationProviderVm
        {
            get => _colorizationProviderVm;
            // Notifies only on an actual change of reference.
            private set
            {
                if (_colorizationProviderVm == value)
                {
                    return;
                }

                _colorizationProviderVm = value;
                RaisePropertyChanged(nameof(ColorizationProviderVm));
            }
        }

        /// <summary>
        /// Subscription handle from the view model's event manager; it stays null until the wrap
        /// callback runs.
        /// </summary>
        private IDisposable _visibilityToken;

        #region Constructor

        public ColorbarVisibilityInfo(Toy colorbarProvider, IFacade facade)
        {
            ColorbarProvider = colorbarProvider;
            // Until this callback runs, ColorizationProviderVm is null and reading IsVisible would
            // throw.
            facade.OnToyWrapped(colorbarProvider, vm =>
            {
                ColorizationProviderVm = (IProvideColorizationSettingsViewModel) vm;
                _visibilityToken = vm.EventManager.Register(ToyVmEvent.Visibility, () => RaisePropertyChanged(nameof(IsVisible)));
            });
        }

        #endregion Constructor

        #region Methods

        protected override void OnDispose()
        {
            base.OnDispose();
            // The null check covers disposal before the toy was ever wrapped.
            _visibilityToken?.Dispose();
        }

        public bool IsVisible => ColorizationProviderVm.VisibilityState == VisibilityState.Visible;

        /// <summary>
        /// Identity is the provider toy alone, so the view model and the subscription play no part
        /// in comparisons.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ColorbarVisibilityInfo other && ColorbarProvider.Equals(other.ColorbarProvider);
        }

        public override int GetHashCode()
        {
            return ColorbarProvider.GetHashCode();
        }
        #endregion Methods
    }
}
