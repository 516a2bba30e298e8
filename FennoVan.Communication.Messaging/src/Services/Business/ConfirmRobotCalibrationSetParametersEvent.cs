/*
 * Confirms robot calibration parameters for one calibration, whose key sits in a public readonly
 * field set once by the constructor.
 */
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Communication.Messaging.Services.Business
{

    public class ConfirmRobotCalibrationSetParametersEvent : ServiceEvent
    {
        public readonly BfKey CalibrationId;

        public ConfirmRobotCalibrationSetParametersEvent(BfKey calibrationId)
        {
            CalibrationId = calibrationId;
        }
    }
}
