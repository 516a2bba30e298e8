/*
 * Host callback that receives new environmental readings from a weather station add-in.
 */
using System.AddIn.Pipeline;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.AddInView
{
    public abstract class WeatherHostEventHandlers
    {
        public abstract void OnEnvironmentalConditionsChanged(WeatherStationData weather);
    }
}
