using System.Linq;

using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInView;
using TrackerPilot.WizardRemoteControl;

namespace GARSALIA.Instruments.AlrinorATScannerAddIn
{
    //The host interface for dealing with an instrument weather station 
    class AlrinorATScannerWeatherStation : WeatherStationAddInView
    {
        private WeatherHostEventHandlers _hostWeatherEventHandlers = null;
        private AlrinorATScannerAddIn parent = null;

        public void SetParent(AlrinorATScannerAddIn _parent)
        {
            parent = _parent;
        }

        /// <summary>
        /// Connection is always reported as successful; the device link is handled by the parent
        /// add-in.
        /// </summary>
        public override bool Connect()
        {
            return true;
        }

        // Summary:
        //     Read environmental conditions from instrument and send them to the host.
        //
        // Returns:
        //     false : failed or no parent set
        //     true  : OK
        public override bool ReadAndUpdateWeather()
        {
            // Before SetParent is called there is no device to read from, so this reports failure.
            if (parent == null)
                return false;
            return parent.ReadAndSendWeatherInfo();
        }

        // Parameters:
        //   weather:
        //     (GARSALIA.Instruments.AddInView.WeatherStationAddInView.WeatherStationData)
        public override bool SetWeather(WeatherStationData weather)
        {
            // Unlike ReadAndUpdateWeather, no parent check is made, so a call before SetParent
            // throws.
            return parent.SetWeather(weather);
        }

        public override bool CanAcceptSetWeatherCommand()
        {
            //Instrument has SetWeatherInfo Command
            return true;
        }

        //
        // Returns:
        //     false : NO - instrument does NOT provide weather conditions as 'on change' event
        //     true  : YES instrument provides weather conditions as 'on change' event
        public override bool SendsWeatherChangedEvents()
        {
            return true;
        }

        public override void RegisterWeatherEventHandler(WeatherHostEventHandlers handler)
        {
            // A new registration replaces the previous handler.
            _hostWeatherEventHandlers = handler;
        }

        public void OnWeatherConditionsChanged(WeatherStationData weather)
        {
            // Weather changes that arrive before the host registers a handler are dropped.
            if (_hostWeatherEventHandlers == null)
                return;
            _hostWeatherEventHandlers.OnEnvironmentalConditionsChanged(weather);
        }
    }
}
