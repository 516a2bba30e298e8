/*
 * Exposes the weather station readings of a live instrument (air temperature, part temperature,
 * pressure, humidity) as display properties the user can edit. Each reading gets a lazily created
 * display. That display reads the instrument's current WeatherData, shows only while the reading
 * exists, and is editable only in manual mode. On edit, it writes the value back and pushes the
 * whole WeatherData to the instrument. A WeatherStationValueWrapper pairs each display with the
 * reading's validity flag. Switching between manual and internal mode goes through
 * ManuallySetWeatherData. If the instrument rejects internal mode, that property falls back to
 * manual.
 */
using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Instruments.Interface;
using GARSALIA.Logging;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UnitOfPressure = GARSALIA.Core.UnitOfPressure;
using UnitsProfile = GARSALIA.Core.UnitsProfile;

namespace UI.BusinessLogic.Bindables.Instruments
{
    public class WeatherDataViewModel : ViewModelBase
    {
        private readonly IFacade _facade;
        private readonly LiveInstrumentViewModel _liveInstrument;

        public WeatherDataViewModel(IFacade facade, LiveInstrumentViewModel liveInstrument) : base(true, true, true,
            true)
        {
            _facade = facade;
            _liveInstrument = liveInstrument;
            Load();
        }

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("WeatherDataViewModel");

        /// <summary>
        /// A new profile is built on each read, with temperatures in Fahrenheit and pressure in
        /// Torr. Only the temperature and pressure displays take it; humidity is a plain
        /// percentage.
        /// </summary>
        private static UnitsProfile WeatherDataUnitsProfile =>
            new UnitsProfile
            {
                TemperatureUnits = UnitOfTemperature.UnitType.Fahrenheit,
                PressureUnits = UnitOfPressure.UnitType.Torr
            };


        private LiveInstrumentInterface LiveInstrumentInterface => _liveInstrument?.LiveInstrument;
        /// <summary>
        /// Null when there is no live instrument view model, no interface, or no weather data. The
        /// readers below rely on null-conditional access for this reason.
        /// </summary>
        private WeatherStationData WeatherData => LiveInstrumentInterface?.WeatherData;


        private TemperatureValue _temperatureDisplay = null;

        private TemperatureValue _partTemperatureDisplay = null;
        private PressureValue _pressureDisplay = null;
        private PercentageValue _humidityDisplay = null;

        private WeatherStationValueWrapper _temperature = null;
        private WeatherStationValueWrapper _partTemperature = null;
        private WeatherStationValueWrapper _pressure = null;
        private WeatherStationValueWrapper _humidity = null;

        /// <summary>
        /// Created on first read and cached. The edit handler first sets sourceType from the
        /// current mode, then stores the value into the existing reading, then sends the entire
        /// WeatherData object to the instrument. It returns null instead of a command.
        /// </summary>
        [Refreshable]
        public TemperatureValue TemperatureDisplay =>
            _temperatureDisplay ?? (_temperatureDisplay =
                new InstrumentTemperatureValue(() => _facade, () => Strings.Temperature, WeatherDataUnitsProfile)
                {
                    DataSource = () => WeatherData?.temperature?.Value,
                    VisibilityCheck = () => WeatherData?.temperature != null,
                    EnabledCheck = () => ManuallySetWeatherData,
                    CommandWhenChanged = (value) =>
                    {
                        WeatherData.sourceType = ManuallySetWeatherData
                            ? WeatherStationData.weatherSourceType.st_manual
                            : WeatherStationData.weatherSourceType.st_internal;
                        WeatherData.temperature.Value = value;
                        LiveInstrumentInterface.SetWeatherData(WeatherData);
                        return null;
                    }
                });

        /// <summary>
        /// The reading delegate is evaluated each time, so validity follows whatever WeatherData
        /// the instrument holds now, not the object that existed at creation.
        /// </summary>
        [Refreshable]
        public WeatherStationValueWrapper Temperature => _temperature ?? (_temperature =
                                                             new WeatherStationValueWrapper(TemperatureDisplay,
                                                                 () => WeatherData?.temperature));

        /// <summary>
        /// Built the same way as TemperatureDisplay, but bound to the partTemperature reading.
        /// </summary>
        [Refreshable]
        public TemperatureValue PartTemperatureDisplay =>
            _partTemperatureDisplay ?? (_partTemperatureDisplay =
                new InstrumentTemperatureValue(() => _facade, () => Strings.Part_Temperature, WeatherDataUnitsProfile)
                {
                    DataSource = () => WeatherData?.partTemperature?.Value,
                    VisibilityCheck = () => WeatherData?.partTemperature != null,
                    EnabledCheck = () => ManuallySetWeatherData,
                    CommandWhenChanged = (value) =>
                    {
                        WeatherData.sourceType = ManuallySetWeatherData
                            ? WeatherStationData.weatherSourceType.st_manual
                            : WeatherStationData.weatherSourceType.st_internal;
                        WeatherData.partTemperature.Value = value;
                        LiveInstrumentInterface.SetWeatherData(WeatherData);
                        return null;
                    }
                });

        [Refreshable]
        public WeatherStationValueWrapper PartTemperature => _partTemperature ?? (_partTemperature =
                                                                 new WeatherStationValueWrapper(PartTemperatureDisplay,
                                                                     () => WeatherData?.partTemperature));

        /// <summary>
        /// Pressure display in Torr. Editing it pushes the full WeatherData, just as the
        /// temperature displays do.
        /// </summary>
        [Refreshable]
        public PressureValue PressureDisplay =>
            _pressureDisplay ?? (_pressureDisplay =
                new InstrumentPressureValue(() => _facade, () => Strings.Pressure,
                    WeatherDataUnitsProfile)
                {
                    DataSource = () => WeatherData?.pressure?.Value,
                    VisibilityCheck = () => WeatherData?.pressure != null,
                    EnabledCheck = () => ManuallySetWeatherData,
                    CommandWhenChanged = (value) =>
                    {
                        WeatherData.sourceType = ManuallySetWeatherData
                            ? WeatherStationData.weatherSourceType.st_manual
                            : WeatherStationData.weatherSourceType.st_internal;
                        WeatherData.pressure.Value = value;
                        LiveInstrumentInterface.SetWeatherData(WeatherData);
                        return null;
                    }
                });

        [Refreshable]
        public WeatherStationValueWrapper Pressure => _pressure ?? (_pressure =
                                                          new WeatherStationValueWrapper(PressureDisplay,
                                                              () => WeatherData?.pressure));

        [Refreshable]
        public PercentageValue HumidityDisplay
        {
            get
            {
                // Unlike the other readings, this display is built without a units profile. Its
                // PercentageValue arguments also set its tooltip and flags directly.
                if (_humidityDisplay == null)
                {
                    _humidityDisplay = new PercentageValue(() => _facade, () => Strings.Humidity, DisplayPropertyTooltip.None, false, true)
                        {
                            DataSource = () => WeatherData?.humidity?.Value,
                            VisibilityCheck = () => WeatherData?.humidity != null,
                            EnabledCheck = () => ManuallySetWeatherData,
                            CommandWhenChanged = (value) =>
                            {
                                WeatherData.sourceType = ManuallySetWeatherData
                                    ? WeatherStationData.weatherSourceType.st_manual
                                    : WeatherStationData.weatherSourceType.st_internal;
                                WeatherData.humidity.Value = value;
                                LiveInstrumentInterface.SetWeatherData(WeatherData);
                                return null;
                            }
                        };
                }

                return _humidityDisplay;
            }
        }

        [Refreshable]
        public WeatherStationValueWrapper Humidity
        {
            get { return _humidity ?? (_humidity = new WeatherStationValueWrapper(HumidityDisplay, () => WeatherData?.humidity)); }
        }

        /// <summary>
        /// Reads false when no weather data is available. Otherwise it is true only for st_manual.
        /// </summary>
        public bool ManuallySetWeatherData
        {
            get
            {
                var weatherData = WeatherData;
                if (weatherData == null)
                {
                    return false;
                }
                else
                {
                    return weatherData.sourceType == WeatherStationData.weatherSourceType.st_manual;

                }
            }
            // Switching to manual marks the data st_manual and pushes it, and the result of that
            // push is not checked. Switching to internal pushes st_internal. If the instrument
            // rejects that, the data is marked manual again and re-sent, and a second rejection
            // throws InvalidOperationException.
            set
            {
                var weatherData = WeatherData;
                if (value) // they're trying to set it back manually so
                {
                    weatherData.sourceType = WeatherStationData.weatherSourceType.st_manual;
                    LiveInstrumentInterface.SetWeatherData(weatherData);
                }
                else
                {
                    weatherData.sourceType = WeatherStationData.weatherSourceType.st_internal;
                    var success = LiveInstrumentInterface.SetWeatherData(weatherData);
                    if (!success)
                    {
                        weatherData.sourceType = WeatherStationData.weatherSourceType.st_manual;
                        var reset = LiveInstrumentInterface.SetWeatherData(weatherData);
                        if (!reset)
                        {
                            throw new InvalidOperationException("Could not set back to internal, and then failed to resume manual weatherData!");
                        }
                    }
                }
            } 
        }

        private BoolValue _canSetWeatherData = null;

        [Refreshable]
        public BoolValue CanSetWeatherData
        {
            get
            {
                if (_canSetWeatherData == null)
                {
                    _canSetWeatherData =
                        new BoolValue(() => Strings.Manually_Adjust_Weather);
                    // OnUserChanged flips the current mode rather than taking the new checkbox
                    // value. The toggle is visible only when the instrument says it accepts
                    // set-weather commands.
                    _canSetWeatherData.DataSource = () => ManuallySetWeatherData;
                    _canSetWeatherData.OnUserChanged = () =>
                    {
                        ManuallySetWeatherData = !ManuallySetWeatherData;
                        return null;
                    };
                    _canSetWeatherData.VisibilityCheck = () => LiveInstrumentInterface?.CanAcceptSetWeatherCommand ?? false;
                }

                return _canSetWeatherData;
            }
        }

        private bool _isOpen = false;

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                // Setting the same value does nothing. Each real change, open or close, raises the
                // property change and then asks the instrument to re-read its weather.
                if (_isOpen == value)
                {
                    return;
                }

                _isOpen = value;
                RaisePropertyChanged();
                LiveInstrumentInterface?.ReadAndUpdateWeather();
            }
        }

        public ICommand OpenPopup
        {
            // A new command is built on each read. It can only open the popup; closing happens
            // through IsOpen.
            get { return new Prism.Commands.DelegateCommand(() => { IsOpen = true; }); }
        }

        public string SourceName => WeatherData?.sourceName.Translate();

        /// <summary>
        /// False when there is no data. A missing reading counts as valid, so data that has only a
        /// valid temperature and no other readings still gives true.
        /// </summary>
        public bool ValidData => WeatherData != null && (WeatherData.temperature?.isValid ?? true) &&
                                 (WeatherData.partTemperature?.isValid ?? true) &&
                                 (WeatherData.humidity?.isValid ?? true) && (WeatherData.pressure?.isValid ?? true);

        public bool ShowWeatherStation => LiveInstrumentInterface?.WeatherData != null;

        /// <summary>
        /// These derived values carry no Refreshable mark, so they are raised explicitly on every
        /// refresh.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(() => ValidData);
            RaisePropertyChanged(() => ShowWeatherStation);
            RaisePropertyChanged(() => SourceName);
            RaisePropertyChanged(() => ManuallySetWeatherData);
        }
    }

    /// <summary>
    /// Pairs a display property with a delegate that returns the current reading, so the view can
    /// show that reading's validity next to the value.
    /// </summary>
    public class WeatherStationValueWrapper : RefreshableVmBase
    {
        private readonly Func<WeatherStationValue> _weatherStationVal;

        public WeatherStationValueWrapper(DisplayProperty displayProperty,
            Func<WeatherStationValue> weatherStationVal)
        {
            DisplayProperty = displayProperty;
            _weatherStationVal = weatherStationVal;
        }

        public DisplayProperty DisplayProperty { get; }

        /// <summary>
        /// Unlike ValidData, a missing reading counts as invalid here.
        /// </summary>
        public bool IsValid => _weatherStationVal.Invoke()?.isValid ?? false;

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(() => IsValid);
        }
    }
}
