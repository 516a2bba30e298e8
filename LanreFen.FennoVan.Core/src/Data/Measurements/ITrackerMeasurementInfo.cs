namespace LanreFen.FennoVan.Core.Data.Measurements
{
    public interface ITrackerMeasurementInfo : IMeasurementInfo
    {
        /// <summary>
        /// Measurement Offset in millimeters
        /// </summary>
        double Offset { get; set; }
        /// <summary>
        /// Measurement Radial Offset in millimeters 
        /// </summary>
        double RadialOffset { get; set; }
    }
}
