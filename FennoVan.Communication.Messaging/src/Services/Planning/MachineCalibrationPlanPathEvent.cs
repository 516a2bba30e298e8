/*
 * Machine calibration planning request that adds an optional workspace key to the calibration,
 * machine, sensor, tool and settings held by the base.
 */
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Interfaces.Settings;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Planning
{
    [System.Serializable]
    public class MachineCalibrationPlanPathEvent : CalibrationPlanPathEvent
    {
        /// <summary>
        /// WorkSpace keeps its default when no workspace is given.
        /// </summary>
        public MachineCalibrationPlanPathEvent(BfKey calibration, BfKey machine, 
                                               BfKey sensor, BfKey tool, ICalibrationPlanningSettings settings)
            : base(calibration, machine, sensor, tool, settings)
        {
        }

        /// <summary>
        /// Same as the other overload, but it also records the workspace key.
        /// </summary>
        public MachineCalibrationPlanPathEvent(BfKey calibration, BfKey machine, 
                                       BfKey sensor, BfKey tool, BfKey workspace, ICalibrationPlanningSettings settings)
            : base(calibration, machine, sensor, tool, settings)
        {
            WorkSpace = workspace;
        }

        public BfKey WorkSpace { get; set; }
    }
}
