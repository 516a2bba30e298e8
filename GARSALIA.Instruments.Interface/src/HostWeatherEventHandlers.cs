/*
 * Forwards weather station readings from the host to the wrapper's connector incoming queue, one
 * report packet per change. A null connector drops the reading, but the wrapper must be set.
 */
using GARSALIA.Backplane;
using GARSALIA.Instruments.HostView;

namespace GARSALIA.Instruments.Interface
{
    class HostWeatherEventHandlers : WeatherHostEventHandlers
    {
        private InstrumentMafWrapper MafWrapper { get; set; }

        public HostWeatherEventHandlers(InstrumentMafWrapper mafWrap)
        {
            MafWrapper = mafWrap;
        }

        public override void OnEnvironmentalConditionsChanged(WeatherStationData weather)
        {
            MafWrapper.Connector?.AddToIncomingQueue(new InstPakWeatherReport() { weather = weather });
        }
    }
}
