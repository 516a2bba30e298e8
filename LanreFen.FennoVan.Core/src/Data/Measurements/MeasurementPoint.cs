using System;
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Data.Measurements
{
    /// <summary>
    /// One measured point as a sensor reports it.
    /// </summary>
    [Serializable]
    public class MeasurementPoint
    {
        public MeasurementPoint() { }

        public MeasurementPoint(Point position)
        {
            Position = position;
        }

        public Point Position { get; set; }
    }
}
