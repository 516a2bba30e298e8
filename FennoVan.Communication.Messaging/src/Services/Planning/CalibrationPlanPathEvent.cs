/*
 * Abstract base for calibration planning requests, holding the calibration, machine, sensor and
 * tool keys plus the planning settings; derived classes pass all five through the protected
 * constructor.
 */
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Interfaces.Settings;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Planning
{
    [System.Serializable]
    public abstract class CalibrationPlanPathEvent : ServiceEvent, IPlanningEvent
    {

        protected CalibrationPlanPathEvent(BfKey calibration, BfKey machine, 
                                         BfKey sensor, BfKey tool, ICalibrationPlanningSettings settings)
        {
            Calibration = calibration;
            Settings = settings;
            Machine = machine;
            Sensor = sensor;
            Tool = tool;
        }

        public BfKey Calibration { get; set; }

        public BfKey Machine { get; set; }

        public BfKey Sensor { get; set; }

        public BfKey Tool { get; set; }

        /// <summary>
        /// Settings travel as an interface, so the concrete type is whatever the sender supplied.
        /// </summary>
        public ICalibrationPlanningSettings Settings { get; set; }
    }
}
