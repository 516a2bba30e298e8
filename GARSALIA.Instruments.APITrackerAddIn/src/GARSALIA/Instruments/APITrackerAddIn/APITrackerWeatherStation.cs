/*
 * Exposes the tracker's built-in air sensors through the host's weather-station add-in interface.
 * ReadAndUpdateWeather copies the parent add-in's rtInfo snapshot into a cached WeatherStationData
 * and pushes it to the registered host handler. SetWeather sends host values to the device through
 * setEnvironment and then re-reads. SetParent must run first: until it does, reads return false,
 * and SetWeather relies on parent.dev.
 */
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.AddInView;

namespace GARSALIA.Instruments.APITrackerAddIn
{
    class APITrackerWeatherStation : WeatherStationAddInView
    {
        /// <summary>
        /// Holds the cached settings and last readings. Its sourceType decides whether
        /// ReadAndUpdateWeather overwrites the values with sensor data, and SetWeather replaces the
        /// whole object.
        /// </summary>
        WeatherStationData currentWeatherAndSettings = new WeatherStationData();


        private WeatherHostEventHandlers _hostWeatherEventHandlers = null;
        APITrackerAddIn parent = null;

        public void SetParent(APITrackerAddIn _parent)
        {
            this.parent = _parent;
        }
        public override bool Connect()
        {
            return true;
        }

        public override bool ReadAndUpdateWeather()
        {
            if (parent == null)
                return false;
            else
            {
                // Only an internal source takes sensor readings. For any other source, the
                // temperature, pressure and humidity already set are left alone and
                // partTemperature is cleared, but the host is still notified below.
                if (currentWeatherAndSettings.sourceType == WeatherStationData.weatherSourceType.st_internal)
                {
                    currentWeatherAndSettings.sourceName = "API Weather Station";
                    currentWeatherAndSettings.temperature.Value = parent.rtInfo.Air_Temperature;
                    currentWeatherAndSettings.pressure.Value = parent.rtInfo.Air_Pressure;
                    currentWeatherAndSettings.humidity.Value = parent.rtInfo.Air_Humidity;
                    // A previous non-internal pass may have left partTemperature null, so it is
                    // recreated before its Value is set.
                    if (currentWeatherAndSettings.partTemperature == null)
                        currentWeatherAndSettings.partTemperature = new WeatherStationValue();
                    currentWeatherAndSettings.partTemperature.Value = parent.rtInfo.Body_Temperature;
                }
                else
                {
                    currentWeatherAndSettings.partTemperature = null;
                }

                OnWeatherConditionsChanged(currentWeatherAndSettings);
            }
            return true;

        }

        public override bool SetWeather(WeatherStationData weather)
        {
            // Example: an st_internal source sends the host's values with bUseSensorReading set to
            // true. The ReadAndUpdateWeather call below then overwrites those values in the cache
            // with the tracker's own readings.
            bool bUseSensorReading = (weather.sourceType == WeatherStationData.weatherSourceType.st_internal) ? true : false;
            int result = parent.dev.setEnvironment((float)weather.pressure.Value,
                                      (float)weather.temperature.Value, (float)weather.humidity.Value, bUseSensorReading);
            // A nonzero status means failure: the error is displayed and the cached settings stay
            // unchanged.
            if (result != 0)
            {
                parent.dev.DisplayAPIErrorMessage(result);
                return false;
            }
            else
            {
                currentWeatherAndSettings = weather;
                return ReadAndUpdateWeather();
            }
        }

        public override bool CanAcceptSetWeatherCommand()
        {
            return true;
        }

        public override bool SendsWeatherChangedEvents()
        {
            return false;
        }

        public override void RegisterWeatherEventHandler(WeatherHostEventHandlers handler)
        {
            _hostWeatherEventHandlers = handler;
        }

        public void OnWeatherConditionsChanged(WeatherStationData weather)
        {
            // If no handler has been registered, change notifications are dropped.
            if (_hostWeatherEventHandlers == null)
                return;
            _hostWeatherEventHandlers.OnEnvironmentalConditionsChanged(weather);
        }
    }
}
