/*
 * A first-run setup wizard that steps the user through pages in the order of the
 * GettingStartedSteps enum. Along the way it collects units, decimal places, a GDT evaluation
 * method and default instrument settings, and writes unit choices straight into the shared
 * application settings. Finishing at the ConfigureGDT step runs Complete, which pushes those
 * choices into every facade the facade manager reports. Skip, cancel and force-close all clear the
 * first-time flag and save the settings, so the wizard is not shown as a first load again.
 */
using GARSALIA.Core;
using Prism.Commands;
using System.Linq;
using System.Windows.Input;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Navigation.ViewModels.Dialog;
using UI.Settings;
using UI.Settings.Base;
using UI.Localization;
using System;

namespace UI.Navigation.ViewModels
{
    public class GettingStartedViewModel : ViewBoss
    {
        #region Private Members

        /// <summary>
        /// Backing fields for the three unit selectors; each stays null until its property is first
        /// read and is then built once and reused.
        /// </summary>
        private SelectableValue<UnitOfAngle.UnitType> _angleUnitType;
        private SelectableValue<UnitOfTemperature.UnitType> _temperatureType;
        private SelectableValue<UnitOfPressure.UnitType> _pressureType;

        #endregion

        #region Properties 

        /// <summary>
        /// Each read returns the profile's Instance, so selectors, Complete and
        /// SetFirstTimeLoadAndSave all work on that same settings object.
        /// </summary>
        public static ApplicationSettings Settings => OverwriteSettingsProfile<ApplicationSettings>.Instance;

        public Dialog.UnitsOptionsViewModel DefaultUnitsOptionsVm { get; }

        public Dialog.GDTOptionsViewModel GDTOptions { get; }

        public AddInstrumentViewModel AddInstrumentVm { get; set; }

        private GettingStartedSteps _currentStep;
        public GettingStartedSteps CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                // The setter has no equality check and raises change notifications even when the
                // value is unchanged. ButtonContent and InWelcomePage are derived from the step,
                // so they are raised here too; otherwise the bound button label and welcome-page
                // state would go stale.
                _currentStep = value;
                RaisePropertyChanged(nameof(CurrentStep));
                RaisePropertyChanged(nameof(ButtonContent));
                RaisePropertyChanged(nameof(InWelcomePage));
            }
        }

        public bool InWelcomePage => CurrentStep == GettingStartedSteps.WelcomePage;
        /// <summary>
        /// The button label is the translated localization key of the current step, so it can
        /// differ from page to page.
        /// </summary>
        public string ButtonContent => CurrentStep.GetLocalizationKey().Translate();
        #endregion

        #region SelectableValues

        public SelectableValue<UnitOfAngle.UnitType> AngleUnitType
        {
            get
            {
                // Lazy creation: the options are every value of the enum, the current value is
                // read from Settings.AngleUnits, and the label is the localized Angle string.
                // OnUserChanged writes the user's pick back into the settings at once, not only at
                // Complete.
                if (_angleUnitType == null)
                {
                    _angleUnitType = new SelectableValue<UnitOfAngle.UnitType>(
                        false,
                        () => from UnitOfAngle.UnitType v in Enum.GetValues(typeof(UnitOfAngle.UnitType)) select v,
                        () => Settings.AngleUnits,
                        () => Strings.Angle);
                    _angleUnitType.OnUserChanged = () =>
                    {
                        Settings.AngleUnits = _angleUnitType.CurrentSelection;
                        return null;
                    };
                    _angleUnitType.NamerFunc = (type) => type.GetLocalizationKey().Translate();

                }

                return _angleUnitType;
            }
        }
        public SelectableValue<UnitOfTemperature.UnitType> TemperatureUnitType
        {
            get
            {
                if (_temperatureType == null)
                {
                    // Same lazy pattern as AngleUnitType, bound to Settings.TemperatureUnits.
                    _temperatureType = new SelectableValue<UnitOfTemperature.UnitType>(
                        false,
                        () => from UnitOfTemperature.UnitType v in Enum.GetValues(typeof(UnitOfTemperature.UnitType)) select v,
                        () => Settings.TemperatureUnits,
                        () => Strings.Temperature);
                    _temperatureType.OnUserChanged = () =>
                    {
                        Settings.TemperatureUnits = _temperatureType.CurrentSelection;
                        return null;
                    };
                    _temperatureType.NamerFunc = (type) => type.GetLocalizationKey().Translate();

                }

                return _temperatureType;
            }
        }
        public SelectableValue<UnitOfPressure.UnitType> PressureUnitType
        {
            get
            {
                if (_pressureType == null)
                {
                    // Same lazy pattern again, bound to Settings.PressureUnits.
                    _pressureType = new SelectableValue<UnitOfPressure.UnitType>(
                        false,
                        () => from UnitOfPressure.UnitType v in Enum.GetValues(typeof(UnitOfPressure.UnitType)) select v,
                        () => Settings.PressureUnits,
                        () => Strings.Pressure);
                    _pressureType.OnUserChanged = () =>
                    {
                        Settings.PressureUnits = _pressureType.CurrentSelection;
                        return null;
                    };
                    _pressureType.NamerFunc = (type) => type.GetLocalizationKey().Translate();

                }
                return _pressureType;
            }
        }

        #endregion

        public void Complete()
        {
            // These two calls run before the facade loop, so the loop reads settings as they stand
            // after both.
            AddInstrumentVm.SaveInstrumentSettings();

            Settings.ApplyUnitBasedDefaults();

            foreach (var fac in GarsaliaLightVmBase.Injector.GetInstance<Interfaces.Data.IFacadeManager>().AllFacades)
            {

                var instrumentToyViewModels = fac.AllToyViewModels.OfType<InstrumentToyViewModel>();
                // The Any check means no DeleteCommand is built for a facade without instrument
                // toys. Otherwise every such toy's first holder is deleted in DeleteAll mode.
                if (instrumentToyViewModels.Any())
                {
                    new DeleteCommand(fac,
                            instrumentToyViewModels
                            .Select(t => t.Toy.GetFirstHolderOfMe()),
                            DeletionMode.DeleteAll).RunDoOnly();
                }

                // Because existing instruments were removed just above, each facade gets this
                // default instrument after the deletion.
                fac.AddDefaultInstrument();

                // Decimal counts come from the units options view model's BuildingValue. Units
                // come from the application settings, and the GDT method comes from the
                // GDTSettings profile instance.
                fac.Settings.UnitsProfile.LengthDecimalsDisplayed = DefaultUnitsOptionsVm.LengthDecimals.DisplayProperty.BuildingValue;
                fac.Settings.UnitsProfile.AngleDecimalsDisplayed = DefaultUnitsOptionsVm.AngleDecimals.DisplayProperty.BuildingValue;
                fac.Settings.UnitsProfile.PressureDecimalsDisplayed = DefaultUnitsOptionsVm.PressureDecimals.DisplayProperty.BuildingValue;
                fac.Settings.UnitsProfile.TemperatureDecimalsDisplayed = DefaultUnitsOptionsVm.TempDecimals.DisplayProperty.BuildingValue;

                fac.Settings.UnitsProfile.LengthUnits = Settings.LengthUnits;
                fac.Settings.UnitsProfile.AngleUnits = Settings.AngleUnits;
                fac.Settings.UnitsProfile.PressureUnits = Settings.PressureUnits;
                fac.Settings.UnitsProfile.TemperatureUnits = Settings.TemperatureUnits;

                fac.Settings.GDTProfile.GDTEvaluationMethod = OverwriteSettingsProfile<GDTSettings>.Instance.GDTEvaluationMethod;
            }

            // ForceClose calls OnUserCanceled, so on this path the first-time flag is set and
            // saved once here and again inside ForceClose.
            SetFirstTimeLoadAndSave();
            ForceClose();
        }

        #region Commands

        /// <summary>
        /// Each read of this property creates a new DelegateCommand. Running it moves CurrentStep
        /// to the previous enum value, and the setter then refreshes the dependent properties.
        /// </summary>
        public ICommand BackStep => new DelegateCommand(() =>
        {
            CurrentStep--;
        });

        public ICommand SkipStep => new DelegateCommand(() =>
        {
            SetFirstTimeLoadAndSave();
            ForceClose();
        });

        public override void OnUserCanceled()
        {
            // OnUserCanceled saves before the base cancel runs, so the flag is stored regardless
            // of how the window is dismissed.
            SetFirstTimeLoadAndSave(); // Set first time, even if the user cancels (pressed X)
            base.OnUserCanceled();
        }

        public override void ForceClose()
        {
            // Runs the cancel path first, so the settings are saved before the base class closes
            // the window.
            OnUserCanceled();
            base.ForceClose();
        }

        private void SetFirstTimeLoadAndSave()
        {
            Settings.FirstTimeLoad = false;
            OverwriteSettingsProfile<ApplicationSettings>.Save();
        }

        /// <summary>
        /// ConfigureGDT works as the final step: Next there runs Complete, and on any other step it
        /// advances to the next enum value.
        /// </summary>
        public ICommand NextStep => new DelegateCommand(() =>
        {
            if (CurrentStep == GettingStartedSteps.ConfigureGDT)
            {
                Complete();
            }
            else
            {
                CurrentStep++;
            }
        });

        #endregion

        #region Constructor

        public GettingStartedViewModel() : base(new WindowParameters(null, true, null, true, true), null, true, true, true, true, null)
        {
            // Both options view models wrap the same settings instances that Complete later reads
            // from. MakeDefault is set so the instrument configured in the wizard is treated as
            // the default.
            DefaultUnitsOptionsVm = new UnitsOptionsViewModel(OverwriteSettingsProfile<ApplicationSettings>.Instance, false);
            GDTOptions = new GDTOptionsViewModel(OverwriteSettingsProfile<GDTSettings>.Instance, false);
            AddInstrumentVm = new AddInstrumentViewModel(true);
            AddInstrumentVm.MakeDefault = true;
        }

        #endregion

        #region overrides

        public override string Title => Strings.Getting_Started;
        public override bool CanResize => false;

        #endregion
    }
}
