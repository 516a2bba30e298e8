// Stand-in for the LMF tracker SDK's measurement results (LMF.Tracker.MeasurementResults): what a measurement of the
// stand-in tracker gives back. Positions are in the tracker's current coordinate type and units (spherical: Hz angle,
// zenith angle, distance).
using System;
using System.Collections.Generic;
using LMF.Tracker.BasicTypes.Collections;
using LMF.Tracker.BasicTypes.DoubleValue;

namespace LMF.Tracker.MeasurementResults
{
    public class MeasurementInfo
    {
        public ReadOnlyDoubleValue Intensity { get; internal set; } = new ReadOnlyDoubleValue("Intensity", 1e-3, 0, 1e-2);
        public ReadOnlyDoubleValue DistanceBroadening { get; internal set; } = new ReadOnlyDoubleValue("Distance Broadening", 0, -1, 1);
        public int RegionIndex { get; internal set; }
        public int LineIndex { get; internal set; }

        public override string ToString() =>
            string.Format(System.Globalization.CultureInfo.InvariantCulture, "Intensity {0:E2}, DistanceBroadening {1:F4}, Region {2}, Line {3}",
                Intensity.Value, DistanceBroadening.Value, RegionIndex, LineIndex);
    }

    public class Position
    {
        internal Position(double c1, double c2, double c3, double precision)
        {
            Coordinate1 = new ReadOnlyDoubleValue("Coordinate1", c1);
            Coordinate2 = new ReadOnlyDoubleValue("Coordinate2", c2);
            Coordinate3 = new ReadOnlyDoubleValue("Coordinate3", c3);
            Precision = new ReadOnlyDoubleValue("Precision", precision);
        }

        public ReadOnlyDoubleValue Coordinate1 { get; }
        public ReadOnlyDoubleValue Coordinate2 { get; }
        public ReadOnlyDoubleValue Coordinate3 { get; }
        public ReadOnlyDoubleValue Precision { get; }
    }

    public class Rotation
    {
        internal Rotation(double v1, double v2, double v3, double precision)
        {
            Value1 = new ReadOnlyDoubleValue("Value1", v1);
            Value2 = new ReadOnlyDoubleValue("Value2", v2);
            Value3 = new ReadOnlyDoubleValue("Value3", v3);
            Precision = new ReadOnlyDoubleValue("Precision", precision);
        }

        public ReadOnlyDoubleValue Value1 { get; }
        public ReadOnlyDoubleValue Value2 { get; }
        public ReadOnlyDoubleValue Value3 { get; }
        public ReadOnlyDoubleValue Precision { get; }
    }

    public class Measurement
    {
        public Measurement() { }

        internal Measurement(Meteo.MeteoStation meteo)
        {
            TimeStamp = DateTime.Now;
            Temperature = new ReadOnlyDoubleValue("Temperature", meteo.CurrentTemperature);
            Pressure = new ReadOnlyDoubleValue("Pressure", meteo.CurrentPressure);
            Humidity = new ReadOnlyDoubleValue("Humidity", meteo.CurrentHumidity);
        }

        public MeasurementInfo Info { get; internal set; } = new MeasurementInfo();
        public DateTime TimeStamp { get; internal set; } = DateTime.Now;
        public ReadOnlyDoubleValue Temperature { get; internal set; } = new ReadOnlyDoubleValue("Temperature", 20);
        public ReadOnlyDoubleValue Pressure { get; internal set; } = new ReadOnlyDoubleValue("Pressure", 1013.25);
        public ReadOnlyDoubleValue Humidity { get; internal set; } = new ReadOnlyDoubleValue("Humidity", 50);
    }

    public class SingleShotMeasurement : Measurement
    {
        internal SingleShotMeasurement(Meteo.MeteoStation meteo) : base(meteo) { }
    }

    public class SingleShotMeasurement3D : SingleShotMeasurement
    {
        internal SingleShotMeasurement3D(Meteo.MeteoStation meteo, Position position) : base(meteo) { Position = position; }
        public Position Position { get; }
    }

    public class SingleShotMeasurement6D : SingleShotMeasurement3D
    {
        internal SingleShotMeasurement6D(Meteo.MeteoStation meteo, Position position, Rotation rotation) : base(meteo, position) { Rotation = rotation; }
        public Rotation Rotation { get; }
    }

    public class StationaryMeasurement : Measurement
    {
        internal StationaryMeasurement(Meteo.MeteoStation meteo) : base(meteo) { }
    }

    public class StationaryMeasurement3D : StationaryMeasurement
    {
        internal StationaryMeasurement3D(Meteo.MeteoStation meteo, Position position) : base(meteo) { Position = position; }
        public Position Position { get; }
    }

    public class StationaryMeasurement6D : StationaryMeasurement3D
    {
        internal StationaryMeasurement6D(Meteo.MeteoStation meteo, Position position, Rotation rotation) : base(meteo, position) { Rotation = rotation; }
        public Rotation Rotation { get; }
    }

    public class TwoFaceMeasurement : Measurement
    {
        internal TwoFaceMeasurement(Meteo.MeteoStation meteo, StationaryMeasurement3D face1, StationaryMeasurement3D face2) : base(meteo)
        {
            Face1Measurement = face1;
            Face2Measurement = face2;
        }

        public StationaryMeasurement3D Face1Measurement { get; }
        public StationaryMeasurement3D Face2Measurement { get; }
    }

    /// <summary>A measurement taken on a trigger: distance in metres, horizontal and vertical angle in radians.</summary>
    public class TriggeredMeasurement : Measurement
    {
        internal TriggeredMeasurement(Meteo.MeteoStation meteo, double d, double h, double v) : base(meteo)
        {
            D = d;
            H = h;
            V = v;
        }

        public double D { get; }
        public double H { get; }
        public double V { get; }
    }

    public class MeasurementCollection : ReadOnlyCollectionBase<Measurement>
    {
        public MeasurementCollection() { }
        internal MeasurementCollection(IEnumerable<Measurement> items) { Items.AddRange(items); }
    }

    public class TriggeredMeasurementCollection : ReadOnlyCollectionBase<TriggeredMeasurement>
    {
        internal TriggeredMeasurementCollection(IEnumerable<TriggeredMeasurement> items) { Items.AddRange(items); }
    }
}
