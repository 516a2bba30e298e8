/*
 * Simulated weather station: connecting always succeeds, a read asks the parent to change the fake
 * conditions, and weather passed to SetWeather is forwarded to the host handler when one is
 * registered.
 */
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;

namespace GARSALIA.Instruments.FakeInstrumentAddIn
{
    internal class FakeWeather : WeatherStationAddInView
    {
        private WeatherHostEventHandlers _hostWeatherEventHandlers = null;
        FakeInstrumentAddIn parent;

        public void SetParent(FakeInstrumentAddIn _parent)
        {
            parent = _parent;
        }

        public override bool Connect()
        {
            return true;
        }

        /// <summary>
        /// Returns false when SetParent has not been called.
        /// </summary>
        public override bool ReadAndUpdateWeather()
        {
            if (parent == null)
                return false;

            parent.FakeWeatherConditionsChange();
            return true;
        }

        public override bool CanAcceptSetWeatherCommand()
        {
            return true;
        }

        public override bool SetWeather(WeatherStationData weather)
        {
            OnWeatherConditionsChanged(weather);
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

        public void OnWeatherConditionsChanged(WeatherStationData weather)
        {
            // Weather changes are dropped when no host handler is registered.
            if (_hostWeatherEventHandlers == null)
                return;

            _hostWeatherEventHandlers.OnEnvironmentalConditionsChanged(weather);
        }
    }
}
