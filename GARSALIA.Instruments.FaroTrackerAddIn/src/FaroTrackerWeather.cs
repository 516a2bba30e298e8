/*
 * Weather readings come only by polling the parent add-in, which is set through SetParent; a
 * successful read is passed on to the registered host handler, while setting weather and pushed
 * change events are refused.
 */
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;
using FARO.TrackerDeviceInterface;

namespace GARSALIA.Instruments.FaroTrackerAddIn
{
    class FaroTrackerWeather : WeatherStationAddInView
    {
        WeatherHostEventHandlers _hostWeatherEventHandlers;
        FaroTrackerAddIn parent;

        public void SetParent(FaroTrackerAddIn _parent)
        {
            parent = _parent;
        }

        public override bool Connect()
        {
            return true;

        }

        public override bool ReadAndUpdateWeather()
        {
            // Returns false until SetParent has been called.
            if (parent == null) return false;
            WeatherStationData weatherConditions;
            if (parent.ReadWeather(out weatherConditions))
            {
                // The host hears only of successful reads; with no handler registered, the reading
                // is dropped but true is still returned.
                OnWeatherConditionsChanged(weatherConditions);
                return true;
            }
            else return false;
        }

        public override bool SetWeather(WeatherStationData weather)
        {
            return false;
        }

        public override bool CanAcceptSetWeatherCommand()
        {
            return false;
        }

        public override bool SendsWeatherChangedEvents()
        {
            // Returning false tells the host it must call ReadAndUpdateWeather itself to get new
            // conditions.
            return false;
        }

        public override void RegisterWeatherEventHandler(WeatherHostEventHandlers handler)
        {
            _hostWeatherEventHandlers = handler;
        }

        public void OnWeatherConditionsChanged(WeatherStationData weather)
        {
            if (_hostWeatherEventHandlers == null)
                return;

            _hostWeatherEventHandlers.OnEnvironmentalConditionsChanged(weather);
        }
    }
}
