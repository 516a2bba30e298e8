/*
 * Adapts the tracker to the host's weather-station add-in interface. SetWeather pushes pressure,
 * temperature, humidity and the internal-source choice to the parent's device.
 * ReadAndUpdateWeather then refreshes the stored data and hands it to the registered host handler.
 * SetParent must run before reads, which return false until it has.
 */
using GARSALIA.Instruments.AddInView;
using System.Linq;
using GARSALIA.Logging;
namespace GARSALIA.Instruments.BralaZa
{
    class MELLENEXWeatherStation : WeatherStationAddInView
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("MELLENEXWeatherStation");

        /// <summary>
        /// Holds the last settings accepted by SetWeather, starting as a fresh WeatherStationData;
        /// its sourceType decides whether reads overwrite values with the tracker's live readings.
        /// </summary>
        private WeatherStationData currentWeatherAndSettings = new WeatherStationData();
        private WeatherHostEventHandlers _hostWeatherEventHandlers;

        private BralaZa parent;

        public void SetParent(BralaZa _parent)
        {
            parent = _parent;
        }

        public override bool Connect()
        {
            return true;
        }

        public override bool ReadAndUpdateWeather()
        {
            if (parent == null)
                return false;

            logger.Info("otii read and update called ");
            // Only an internal source pulls live air values from parent.rtInfo; for any other
            // source, the values stored by SetWeather are passed on unchanged.
            if (currentWeatherAndSettings.sourceType == WeatherStationData.weatherSourceType.st_internal)
            {
                logger.Info("internal source");

                currentWeatherAndSettings.sourceName = "API Weather Station";
                currentWeatherAndSettings.temperature.Value = parent.rtInfo.Air_Temperature;
                currentWeatherAndSettings.pressure.Value = parent.rtInfo.Air_Pressure;
                currentWeatherAndSettings.humidity.Value = parent.rtInfo.Air_Humidity;

            }

            // partTemperature is cleared on every read, whatever the source.
            currentWeatherAndSettings.partTemperature = null;

            OnWeatherConditionsChanged(currentWeatherAndSettings);

            return true;

        }
        public override bool SetWeather(WeatherStationData weather)
        {
            logger.Info("otii setweather called");

            bool useInternalConditions = weather.sourceType == WeatherStationData.weatherSourceType.st_internal;
            // Values are narrowed to float for the device call. A nonzero status counts as
            // failure, and the previously stored settings are kept.
            int status = parent.dev.setEnvironment((float)weather.pressure.Value, (float)weather.temperature.Value, (float)weather.humidity.Value, useInternalConditions, 5000u);
            if (status != 0)
            {
                //display the error and return
                parent.dev.DisplayAPIErrorMessage(status);
                return false;
            }

            // Stored only after the device returned 0, then read back so the host receives the
            // refreshed data straight away.
            currentWeatherAndSettings = weather;

            return ReadAndUpdateWeather();
        }
        public override bool CanAcceptSetWeatherCommand()
        {
            return true; //we do not always need a weather stattion so command should be accepted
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
            // With no handler registered yet, the update is dropped without notice.
            if (_hostWeatherEventHandlers == null)
                return;
            logger.Info("Sending weather update from OTII");
            _hostWeatherEventHandlers.OnEnvironmentalConditionsChanged(weather);
        }
    }
}
