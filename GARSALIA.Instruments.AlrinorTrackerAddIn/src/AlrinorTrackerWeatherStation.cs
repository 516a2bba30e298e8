/*
 * Presents the parent tracker add-in to the host as a weather station. Reads and weather settings
 * are forwarded to the parent, and weather changes passed to OnWeatherConditionsChanged are
 * relayed to the handler the host registered. SetParent must be called first, or
 * ReadAndUpdateWeather returns false.
 */
using GARSALIA.Logging;
using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInView;


namespace GARSALIA.Instruments.AlrinorTrackerAddIn
{
    internal class AlrinorTrackerWeatherStation : WeatherStationAddInView
    {
        private WeatherHostEventHandlers _hostWeatherEventHandlers;
        private AlrinorTrackerAddIn parent;

        public void SetParent(AlrinorTrackerAddIn _parent)
        {
            parent = _parent;
        }

        /// <summary>
        /// Always succeeds; no connection is made here, and the tracker link is left to the parent.
        /// </summary>
        public override bool Connect()
        {
            return true;
        }

        public override bool ReadAndUpdateWeather()
        {
            if (parent == null)
                return false;
            return parent.ReadAndSendWeatherInfo();
        }

        public override bool SetWeather(WeatherStationData weather)
        {

            return parent.SetWeather(weather);
        }

        public override bool CanAcceptSetWeatherCommand()
        {
            return true;
        }

        public override bool SendsWeatherChangedEvents()
        {
            return true;
        }

        public override void RegisterWeatherEventHandler(WeatherHostEventHandlers handler)
        {
            _hostWeatherEventHandlers = handler;
        }

        /// <summary>
        /// Changes are dropped until RegisterWeatherEventHandler has stored a handler.
        /// </summary>
        public void OnWeatherConditionsChanged(WeatherStationData weather)
        {
            if (_hostWeatherEventHandlers == null)
                return;
            _hostWeatherEventHandlers.OnEnvironmentalConditionsChanged(weather);
        }


    }
}
