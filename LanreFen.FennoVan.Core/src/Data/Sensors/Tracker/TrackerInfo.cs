using System;

namespace LanreFen.FennoVan.Core.Data.Sensors.Tracker
{
    /// <summary>
    /// Measuring range variant of an AT960 tracker.
    /// </summary>
    public enum AT960Range
    {
        MR,
        LR
    }

    /// <summary>
    /// Identity of a laser tracker found on the network; equal when model and serial number match.
    /// </summary>
    [Serializable]
    public class TrackerInfo
    {
        public string Model { get; set; }
        public string SerialNumber { get; set; }

        public override bool Equals(object obj) => obj is TrackerInfo other && other.Model == Model && other.SerialNumber == SerialNumber;

        public override int GetHashCode() => ((Model?.GetHashCode() ?? 0) * 397) ^ (SerialNumber?.GetHashCode() ?? 0);

        public override string ToString() => $"{Model} {SerialNumber}";
    }
}
