/*
 * T-Scan status message carrying the locked probe, its serial number, the active face and a set of
 * readiness flags; the active-reflector-changed message reuses all of it.
 */
namespace FennoVan.Communication.Messaging.Services.Sensors
{
    [System.Serializable]
    public class TscanActiveReflectorChangedEvent : TScanSensorStatusEvent 
    {
    }

    [System.Serializable]
    public class TScanSensorStatusEvent : SensorStatusEvent
    {
        public ProbeType LockedProb { get; set; }
        public string LockedProbSerialNum { get; set; }
        public int ActiveFaceId { get; set; }
        public bool IsLaserLocked { get; set; }
        public bool IsReadyToMove { get; set; }
        public bool Is6DStatusValid { get; set; } 
        public bool IsScannerStarted { get; set; }
        public bool IsScannerReady { get; set; }
        public bool IsMeasuring { get; set; }

        /// <summary>
        /// The text form covers only the probe, the serial number and the active face, not the
        /// flags.
        /// </summary>
        public override string ToString()
        {
            return $"T-Scan Status: Locked On {LockedProb} SerialNum {LockedProbSerialNum} ActiveFaceID {ActiveFaceId}";
        }
    }
}
