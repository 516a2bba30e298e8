// Stand-in for the LMF tracker SDK's meteo station, inclination sensor, overview camera and triggers
// (LMF.Tracker.Meteo, .Inclination, .OVC, .Triggers): the state they hold and the events they raise.
using System;
using LMF.Tracker.BasicTypes.BoolValue;
using LMF.Tracker.BasicTypes.Collections;
using LMF.Tracker.BasicTypes.DoubleValue;
using LMF.Tracker.BasicTypes.EnumTypes;
using LMF.Tracker.Enums;
using LMF.Units;

namespace LMF.Tracker.Meteo
{
    public delegate void EnvironmentalValuesChangedHandler(MeteoStation sender, double temperature, double humidity, double pressure);

    /// <summary>Air temperature (°C), pressure (mbar) and humidity (%) from the hardware sensors or entered by hand.</summary>
    public class MeteoStation
    {
        private readonly TrackerSettings _settings;

        internal MeteoStation(TrackerSettings settings)
        {
            _settings = settings;
            Source.Changed += (s, v) => Raise();
            ManualTemperature.Changed += (s, v) => { if (Source.Value == EMeteoSource.Manual) Raise(); };
            ManualPressure.Changed += (s, v) => { if (Source.Value == EMeteoSource.Manual) Raise(); };
            ManualHumidity.Changed += (s, v) => { if (Source.Value == EMeteoSource.Manual) Raise(); };
        }

        public EnumValue<EMeteoSource> Source { get; } = new EnumValue<EMeteoSource>("Source", EMeteoSource.Hardware);
        /// <summary>
        /// In this stub the hardware readings are fixed at construction and nothing here updates
        /// them, unlike a connected tracker, whose meteo sensors report changing values;
        /// EnvironmentalValuesChanged therefore fires only on a source switch or on a manual value
        /// changing while the source is Manual.
        /// </summary>
        public ReadOnlyDoubleValue HardwareTemperature { get; } = new ReadOnlyDoubleValue("Temperature", 20.0);
        public ReadOnlyDoubleValue HardwarePressure { get; } = new ReadOnlyDoubleValue("Pressure", 1013.25);
        public ReadOnlyDoubleValue HardwareHumidity { get; } = new ReadOnlyDoubleValue("Humidity", 45.0);
        public DoubleValue ManualTemperature { get; } = new DoubleValue("Temperature", 20.0, -10, 50);
        public DoubleValue ManualPressure { get; } = new DoubleValue("Pressure", 1013.25, 500, 1100);
        public DoubleValue ManualHumidity { get; } = new DoubleValue("Humidity", 45.0, 0, 100);
        public ObjectTemperatureValue ObjectTemperature { get; } = new ObjectTemperatureValue();
        public event EnvironmentalValuesChangedHandler EnvironmentalValuesChanged;

        private double Temp(double c) => _settings.Units.TemperatureUnit == ETemperatureUnit.Fahrenheit ? c * 9 / 5 + 32 : c;
        private double Press(double mbar) => _settings.Units.PressureUnit == EPressureUnit.Pa ? mbar * 100 : _settings.Units.PressureUnit == EPressureUnit.InchHg ? mbar / 33.8639 : mbar;

        /// <summary>The values in use, in the tracker's units.</summary>
        internal double CurrentTemperature => Temp(Source.Value == EMeteoSource.Hardware ? HardwareTemperature.Value : ManualTemperature.Value);
        internal double CurrentPressure => Press(Source.Value == EMeteoSource.Hardware ? HardwarePressure.Value : ManualPressure.Value);
        internal double CurrentHumidity => Source.Value == EMeteoSource.Hardware ? HardwareHumidity.Value : ManualHumidity.Value;

        private void Raise() => EnvironmentalValuesChanged?.Invoke(this, CurrentTemperature, CurrentHumidity, CurrentPressure);
    }

    public class ObjectTemperatureValue : ReadOnlyDoubleValue
    {
        internal ObjectTemperatureValue() : base("Object Temperature", 20.0) { }
        public ReadOnlyBoolValue Available { get; } = new ReadOnlyBoolValue("Available", false);
    }
}

namespace LMF.Tracker.Inclination
{
    public delegate void InclinationChangedHandler(InclinationMonitoring sender);

    public class InclinationToGravity
    {
        public InclinationToGravity() : this(0, 0) { }

        internal InclinationToGravity(double rotX, double rotY)
        {
            InclinationRotX = new ReadOnlyDoubleValue("Inclination Rot X", rotX);
            InclinationRotY = new ReadOnlyDoubleValue("Inclination Rot Y", rotY);
        }

        public ReadOnlyDoubleValue InclinationRotX { get; }
        public ReadOnlyDoubleValue InclinationRotY { get; }
    }

    public class InclinationMonitoring
    {
        private readonly InclinationSensor _sensor;

        internal InclinationMonitoring(InclinationSensor sensor)
        {
            _sensor = sensor;
            Active.Changed += (s, on) => { if (on) InclinationChanged?.Invoke(this); };
        }

        public BoolValue Active { get; } = new BoolValue("Active", false);
        /// <summary>Milliseconds between two readings.</summary>
        public DoubleValue Interval { get; } = new DoubleValue("Interval", 1000, 100, 60000);
        /// <summary>Change in degrees that raises InclinationChanged.</summary>
        public DoubleValue Threshold { get; } = new DoubleValue("Threshold", 0.001, 0.0001, 1);
        public event InclinationChangedHandler InclinationChanged;
        public ReadOnlyBoolValue ThresholdExceeded { get; } = new ReadOnlyBoolValue("Threshold Exceeded", false);
        public ReadOnlyBoolValue WorkingRangeExceeded { get; } = new ReadOnlyBoolValue("Working Range Exceeded", false);

        /// <summary>The last monitored reading (tilt about x and y, degrees).</summary>
        public InclinationReading Current
        {
            get
            {
                var g = _sensor.GetInclinationToGravity();
                return new InclinationReading(g.InclinationRotX.Value, g.InclinationRotY.Value);
            }
        }
    }

    public class InclinationReading
    {
        internal InclinationReading(double x, double y)
        {
            X = new ReadOnlyDoubleValue("X", x);
            Y = new ReadOnlyDoubleValue("Y", y);
        }

        public ReadOnlyDoubleValue X { get; }
        public ReadOnlyDoubleValue Y { get; }
    }

    /// <summary>The tracker stand's tilt (degrees about x and y), read by the sensor; it stays what the stand was set up with.</summary>
    public class InclinationSensor
    {
        internal InclinationSensor() { Monitoring = new InclinationMonitoring(this); }

        public double StandTiltX { get; set; } = 0.002;
        public double StandTiltY { get; set; } = -0.001;
        public InclinationToGravity CurrentInclinationToGravity { get; private set; }
        public BoolValue InclinedToGravity { get; } = new BoolValue("Inclined To Gravity", false);
        public InclinationMonitoring Monitoring { get; }

        public InclinationToGravity GetInclinationToGravity()
        {
            CurrentInclinationToGravity = new InclinationToGravity(StandTiltX, StandTiltY);
            return CurrentInclinationToGravity;
        }

        internal void Reset() => CurrentInclinationToGravity = null;
    }
}

namespace LMF.Tracker.OVC
{
    public delegate void DialogClosedHandler(Dialog sender);
    public delegate void WPFBitmapImageArrivedHandler(OverviewCamera sender, System.Windows.Media.Imaging.BitmapImage image, ATRCoordinateCollection atrCoordinates);

    /// <summary>The camera window of the SDK; the stand-in has no picture, it records that it was shown until closed.</summary>
    public class Dialog
    {
        public bool IsShown { get; private set; }
        public event DialogClosedHandler Closed;

        public void ShowTopmost() => IsShown = true;

        public void Close()
        {
            if (!IsShown)
                return;
            IsShown = false;
            Closed?.Invoke(this);
        }
    }

    public class ATRCoordinateCollection : ReadOnlyCollectionBase<double[]> { }

    public class OverviewCamera
    {
        public Dialog Dialog { get; } = new Dialog();
        /// <summary>
        /// Nothing in this stub raises WPFBitmapImageArrived, so handlers never receive an image,
        /// unlike a real overview camera, which delivers its pictures through this event.
        /// </summary>
        public event WPFBitmapImageArrivedHandler WPFBitmapImageArrived;
    }
}

namespace LMF.Tracker.Triggers
{
    public delegate void TriggerHappenedHandler(Trigger trigger, TriggerEventData data);

    public class TriggerEventData
    {
        public TriggerEventData(ERemoteButton button, EButtonAction action)
        {
            Button = button;
            Action = action;
        }

        public ERemoteButton Button { get; }
        public EButtonAction Action { get; }
    }

    public abstract class Trigger
    {
        protected Trigger(string name) { Name = name; }
        public string Name { get; }
        internal TriggerCollection Owner { get; set; }

        /// <summary>A button of this trigger device was pressed or released.</summary>
        public void Press(ERemoteButton button, EButtonAction action) => Owner.Raise(this, new TriggerEventData(button, action));
    }

    public class ProbeButtonTrigger : Trigger { public ProbeButtonTrigger() : base("Probe Button") { } }
    public class RemoteControlTrigger : Trigger { public RemoteControlTrigger() : base("Remote Control") { } }

    public class TriggerCollection : ReadOnlyCollectionBase<Trigger>
    {
        internal TriggerCollection(Trigger[] triggers)
        {
            foreach (var t in triggers)
            {
                t.Owner = this;
                Items.Add(t);
            }
        }

        public event TriggerHappenedHandler TriggerHappened;
        internal void Raise(Trigger t, TriggerEventData d) => TriggerHappened?.Invoke(t, d);
    }
}
