/*
 * Edits the units and displayed decimal places of an IDisplayFormatter, which may be the global
 * ApplicationSettings or another formatter. Every control writes to the formatter as soon as the
 * user changes it, so there is no separate apply step. For that reason BeginEdit copies the ten
 * unit and decimal values into a FacadeUnitsProfile, and CancelEdit copies them back. Unit choices
 * are dropdowns over fixed, ordered lists. Decimal counts are IntIterator controls from
 * CreateUnitIterator, each reaching its formatter member through GetPropOrField. ProcessorRefresh
 * also re-raises Header, whose text depends on whether the formatter is ApplicationSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;
using UI.Settings;

namespace UI.Navigation.ViewModels.Dialog
{
    // consume general settings
    public class UnitsOptionsViewModel: ViewModelBase
    {
        /// <summary>
        /// These six iterators are created lazily by the decimals properties. Each stays tied to
        /// the formatter passed to the constructor.
        /// </summary>
        private IntIterator _lengthDecimals;
        private IntIterator _angleDecimals;
        private IntIterator _tempDecimals;
        private IntIterator _pressureDecimals;
        private IntIterator _scaleDecimals;
        private IntIterator _unitlessDecimals;
        public bool ShowDefaultSettings { get; }

        /// <summary>
        /// Snapshot taken by BeginEdit and cleared by CancelEdit.
        /// </summary>
        private IDisplayFormatter _storeValues;
        /// <summary>
        /// Set once in the constructor. All bound values read and write through it.
        /// </summary>
        private IDisplayFormatter _displayFormatter { get; }


        public UnitsOptionsViewModel(IDisplayFormatter displayFormatter, bool showDefaultSettings)
            : base(true, true, true, true)
        {
            ShowDefaultSettings = showDefaultSettings;
            _displayFormatter = displayFormatter;
        }

        public void BeginEdit()
        {
            // FacadeUnitsProfile serves only to hold the ten values as they stand when editing
            // begins.
            _storeValues = new FacadeUnitsProfile
            {
                LengthUnits = _displayFormatter.LengthUnits,
                AngleUnits = _displayFormatter.AngleUnits,
                PressureUnits = _displayFormatter.PressureUnits,
                TemperatureUnits = _displayFormatter.TemperatureUnits,
                TemperatureDecimalsDisplayed = _displayFormatter.TemperatureDecimalsDisplayed,
                LengthDecimalsDisplayed = _displayFormatter.LengthDecimalsDisplayed,
                AngleDecimalsDisplayed = _displayFormatter.AngleDecimalsDisplayed,
                ScaleDecimalsDisplayed = _displayFormatter.ScaleDecimalsDisplayed,
                UnitlessDecimalsDisplayed = _displayFormatter.UnitlessDecimalsDisplayed,
                PressureDecimalsDisplayed = _displayFormatter.PressureDecimalsDisplayed,
            };
        }

        public void CancelEdit()
        {

            // Needs a prior BeginEdit, since _storeValues is dereferenced. The fields restored
            // here must match those saved in BeginEdit; a field added to one and not the other
            // will not be undone on cancel.
            _displayFormatter.LengthUnits = _storeValues.LengthUnits;
            _displayFormatter.AngleUnits = _storeValues.AngleUnits;
            _displayFormatter.PressureUnits = _storeValues.PressureUnits;
            _displayFormatter.TemperatureUnits = _storeValues.TemperatureUnits;
            _displayFormatter.TemperatureDecimalsDisplayed = _storeValues.TemperatureDecimalsDisplayed;
            _displayFormatter.LengthDecimalsDisplayed = _storeValues.LengthDecimalsDisplayed;
            _displayFormatter.AngleDecimalsDisplayed = _storeValues.AngleDecimalsDisplayed;
            _displayFormatter.ScaleDecimalsDisplayed = _storeValues.ScaleDecimalsDisplayed;
            _displayFormatter.UnitlessDecimalsDisplayed = _storeValues.UnitlessDecimalsDisplayed;
            _displayFormatter.PressureDecimalsDisplayed = _storeValues.PressureDecimalsDisplayed;
            // There is no push back since these values update immediately.
            _storeValues = null;
        }

        // If it isn't occupied yet, this one might as well be the Global Settings
        // Can't tell if they are doing editing on an instance or globally
        
        public string Header => _displayFormatter is ApplicationSettings ? Strings.Default_Units_and_Display_Decimal_Places : Strings.Units_and_Display_Decimal_Places;

        // we want to have millimeters first
        public static List<UnitOfLength.UnitType> GetOrderedLengthUnits
        {
            get
            {
                // This order is the dropdown order. A length unit missing from this list cannot be
                // picked in the dialog.
                return new List<UnitOfLength.UnitType>
                {
                    UnitOfLength.UnitType.Millimeter, 
                    UnitOfLength.UnitType.Centimeter, 
                    UnitOfLength.UnitType.Meter, 
                    UnitOfLength.UnitType.Micron, 
                    UnitOfLength.UnitType.Picometer, 
                    UnitOfLength.UnitType.Nanometer
                };
            }
        }

        // we want to have degrees first
        public static List<UnitOfAngle.UnitType> GetOrderedAngleUnits
        {
            get
            {
                // Degree is listed first. Only these five angle units are offered.
                return
                    new List<UnitOfAngle.UnitType>
                    {
                        UnitOfAngle.UnitType.Degree, 
                        UnitOfAngle.UnitType.Radian, 
                        UnitOfAngle.UnitType.Gons, 
                        UnitOfAngle.UnitType.ArcMinutes, 
                        UnitOfAngle.UnitType.ArcSeconds
                    };
            }
        }

        // we want to have C first
        public static List<UnitOfTemperature.UnitType> GetOrderedTemperatureUnits
        {
            get
            {
                // Only Celsius and Fahrenheit are offered, in that order.
                return new List<UnitOfTemperature.UnitType> { UnitOfTemperature.UnitType.Celsius, UnitOfTemperature.UnitType.Fahrenheit };
            }
        }

        // we want PSI first
        public static List<UnitOfPressure.UnitType> GetOrderedPressueUnits
        {
            get
            {
                // Only these five pressure units are offered, with PSI first.
                return
                    new List<UnitOfPressure.UnitType>
                    {
                        UnitOfPressure.UnitType.PSI, 
                        UnitOfPressure.UnitType.Bar, 
                        UnitOfPressure.UnitType.Pascal, 
                        UnitOfPressure.UnitType.Kilopascal, 
                        UnitOfPressure.UnitType.Atm
                    };
            }
        }

      

        /// <summary>
        /// Each get returns a new command that opens the default units profile dialog and awaits
        /// it.
        /// </summary>
        public static ICommand OnShowDefaultUnitsView
        {
            get
            {
                return new AsyncDelegateCommand(async _ =>
               {
                   await new DefaultUnitsProfileViewModel().Show();
               });
            }
        }

        

        #region Unit Selections
        /// <summary>
        /// listCanChange is false because the options come from the fixed list above. Each unit is
        /// shown by its translated localization key.
        /// </summary>
        [Refreshable]
        public SelectableValue<UnitOfLength.UnitType> LengthUnits => _lengthUnits ?? (_lengthUnits = new SelectableValue<UnitOfLength.UnitType>(listCanChange: false,
            optionSource: () => GetOrderedLengthUnits,
            dataSource: () => _displayFormatter.LengthUnits,
            label: () => Strings.Length)
        {
            OnUserChanged = () =>
            {
                // The selection takes effect on the formatter at once, which is why CancelEdit has
                // to restore it. Returning null gives back no command.
                _displayFormatter.LengthUnits = _lengthUnits.CurrentSelection;
                return null;
            },
            NamerFunc = type => EnumHelper.GetLocalizationKey(type).Translate()
        });
        private SelectableValue<UnitOfLength.UnitType> _lengthUnits;

        [Refreshable]
        public SelectableValue<UnitOfAngle.UnitType> AngleUnits => _angleUnits ?? (_angleUnits = new SelectableValue<UnitOfAngle.UnitType>(listCanChange: false,
            optionSource: () => GetOrderedAngleUnits,
            dataSource: () => _displayFormatter.AngleUnits,
            label: () => Strings.Angle)
        {
            OnUserChanged = () =>
            {
                // Written immediately, like the length unit.
                _displayFormatter.AngleUnits = _angleUnits.CurrentSelection;
                return null;
            },
            NamerFunc = type => EnumHelper.GetLocalizationKey(type).Translate()
        });
        private SelectableValue<UnitOfAngle.UnitType> _angleUnits;

        [Refreshable]
        public SelectableValue<UnitOfTemperature.UnitType> TemperatureUnits => _temperatureUnits ?? (_temperatureUnits = new SelectableValue<UnitOfTemperature.UnitType>(listCanChange: false,
            optionSource: () => GetOrderedTemperatureUnits,
            dataSource: () => _displayFormatter.TemperatureUnits,
            label: () => Strings.Temperature)
        {
            OnUserChanged = () =>
            {
                // Written immediately, like the length unit.
                _displayFormatter.TemperatureUnits = _temperatureUnits.CurrentSelection;
                return null;
            },
            NamerFunc = type => EnumHelper.GetLocalizationKey(type).Translate()
        });
        private SelectableValue<UnitOfTemperature.UnitType> _temperatureUnits;

        [Refreshable]
        public SelectableValue<UnitOfPressure.UnitType> PressureUnits => _pressureUnits ?? (_pressureUnits = new SelectableValue<UnitOfPressure.UnitType>(listCanChange: false,
            optionSource: () => GetOrderedPressueUnits,
            dataSource: () => _displayFormatter.PressureUnits,
            label: () => Strings.Pressure)
        {
            OnUserChanged = () =>
            {
                // Written immediately. The option list comes from GetOrderedPressueUnits.
                _displayFormatter.PressureUnits = _pressureUnits.CurrentSelection;
                return null;
            },
            NamerFunc = type => EnumHelper.GetLocalizationKey(type).Translate()
        });
        private SelectableValue<UnitOfPressure.UnitType> _pressureUnits;

        // Floats are not used because Float.Parse() is culture-dependent and odd results can occur when using a different culture.
        private static IntIterator CreateUnitIterator(IFacade facade, Func<string> label, IPropFieldEx property, IDisplayFormatter formatter)
        {
            // Allows 0 to 14 decimal places. DataSource casts the member value straight to int, so
            // the named member must hold an int.
            var valueBoss = new IntValue(() => facade, label)
            {
                DataSource = () => (int)property.GetValue(formatter),
                MinValue = 0,
                MaxValue = 14,
                CommandWhenChanged = v =>
                {
                    // A committed value is written to the formatter member right away, passing
                    // true as the third argument. The default command (null) is returned.
                    property.SetValue(formatter, v, true);
                    return default(ICommandBase);
                }
            };

            // The iterator gets the IntValue and also its own setter for the same member, so it
            // writes to the same formatter member as the typed value.
            return new IntIterator(facade, valueBoss, value => property.SetValue(formatter, value, true));
        }

        // LengthUnits.Millimeters. LengthDecimals
        [Refreshable]
        public IntIterator LengthDecimals => _lengthDecimals ?? (_lengthDecimals = CreateUnitIterator(Facade, () => Strings.Length_Decimals, _displayFormatter.GetPropOrField(nameof(IDisplayFormatter.LengthDecimalsDisplayed)), _displayFormatter));

        // AngleUnits.Degree. PlaneAngleDecimals
        [Refreshable]
        public IntIterator AngleDecimals => _angleDecimals ?? (_angleDecimals = CreateUnitIterator(Facade, () => Strings.Angle_Decimals, _displayFormatter.GetPropOrField(nameof(IDisplayFormatter.AngleDecimalsDisplayed)), _displayFormatter));

        // TemperatureUnits.Celcius. TempDecimals;
        [Refreshable]
        public IntIterator TempDecimals => _tempDecimals ?? (_tempDecimals = CreateUnitIterator(Facade, () => Strings.Temp_Decimals, _displayFormatter.GetPropOrField(nameof(IDisplayFormatter.TemperatureDecimalsDisplayed)), _displayFormatter));

        // PressureUnits.PSI. PressureDecimals;
        [Refreshable]
        public IntIterator PressureDecimals => _pressureDecimals ?? (_pressureDecimals = CreateUnitIterator(Facade, () => Strings.Pressure_Decimals, _displayFormatter.GetPropOrField(nameof(IDisplayFormatter.PressureDecimalsDisplayed)), _displayFormatter));

        // anything but 'Missing'.*. ScaleDecimals;
        [Refreshable]
        public IntIterator ScaleDecimals => _scaleDecimals ?? (_scaleDecimals = CreateUnitIterator(Facade, () => Strings.Scale_Decimals, _displayFormatter.GetPropOrField(nameof(IDisplayFormatter.ScaleDecimalsDisplayed)), _displayFormatter));

        // UnitlessDecimals;
        [Refreshable]
        public IntIterator UnitlessDecimals => _unitlessDecimals ?? (_unitlessDecimals = CreateUnitIterator(Facade, () => Strings.Unitless_Decimals, _displayFormatter.GetPropOrField(nameof(IDisplayFormatter.UnitlessDecimalsDisplayed)), _displayFormatter));

        #endregion UnitSelections

        /// <summary>
        /// Header is not a Refreshable value, so it is re-raised here to follow a formatter that
        /// changes between the default and instance captions.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(Header));
        }
    }

}
