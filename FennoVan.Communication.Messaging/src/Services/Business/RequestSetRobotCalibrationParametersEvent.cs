/*
 * Requests robot calibration for a robot and tool, with one flag per calibration part. It derives
 * from ServiceEvent, so there is no ActOnItemId, and every key and flag stays null or false until
 * set.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Communication.Messaging.Services.Business
{

    [Serializable]
    public class RequestSetRobotCalibrationParametersEvent : ServiceEvent
    {
        public RequestSetRobotCalibrationParametersEvent()
        {
        }

        public BfKey Robot { get; set; }
        public BfKey Tool { get; set; }
        public bool CalibrateRobotBase { get; set; }
        public bool CalibrateTool { get; set; }
        public bool GeometricCalibration { get; set; }
        public bool Elasticities { get; set; }
        public bool MasteringZeroPosition { get; set; }
        public bool GearRatios { get; set; }
    }
}
