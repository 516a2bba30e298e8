using System;

namespace LanreFen.FennoVan.Core.Data
{
    // Use to define what interface a certain device implements
    [Serializable]
    public enum DeviceType
    {
        /// <summary>
        /// The order fixes the serialized numeric values, so new devices belong at the end of the
        /// list.
        /// </summary>
        Reflector,
        TSCAN,
        TMAC,
        TPROBE,
        BPROBE,
        LAS,
        // Tracker targets that carry a serial number
        Tracker,
        BallDirect,
        MagnetDirect,
        RMP,
        Gimbal,
        TrackerAlrinor
    }
}
