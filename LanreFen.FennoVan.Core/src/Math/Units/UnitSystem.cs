using System;
using LanreFen.FennoVan.Core.Interfaces;

namespace LanreFen.FennoVan.Core.Math.Units
{
    /// <summary>
    /// The units values are shown in. Values are held internally in mm, N, s, rad, kg and
    /// decimals; Convert turns an internal value into the selected unit, ConvertBack the reverse.
    /// </summary>
    [Serializable]
    public class UnitSystem : IUnitSystem
    {
        private UnitMode _mode = UnitMode.Metric;
        private LengthUnits _lengthUnit = LengthUnits.Millimeter;
        private ForceUnits _forceUnit = ForceUnits.Newton;
        private VelocityUnits _velocityUnit = VelocityUnits.MillimeterPerSecond;
        private AccelerationUnits _accelerationUnit = AccelerationUnits.MillimeterPerSecondSquare;
        private PercentageUnits _percentageUnit = PercentageUnits.Percent;
        private AngleUnits _angleUnit = AngleUnits.Degree;
        private AngularVelocityUnits _angularVelocityUnit = AngularVelocityUnits.DegreePerSecond;
        private AngularAccelerationUnits _angularAccelerationUnit = AngularAccelerationUnits.DegreePerSecondSquare;
        private TimeUnits _timeUnit = TimeUnits.Second;
        private MassUnits _massUnit = MassUnits.KiloGramm;
        /// <summary>
        /// These fields start at their enum's zero value.
        /// </summary>
        private TorsionalElasticityUnits _torsionalElasticityUnit;
        private LinearElasticityUnits _linearElasticityUnit;
        private TemperatureUnits _temperatureUnit;
        private FrequencyUnits _frequencyUnit;
        private PressureUnits _pressureUnit;
        private CurrencyUnits _currencyUnit;

        /// <summary>
        /// Handlers are not serialized, so a deserialized instance starts with none.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler UnitSystemChanged;

        public UnitMode Mode { get => _mode; set => Set(ref _mode, value); }
        public LengthUnits LengthUnit { get => _lengthUnit; set => Set(ref _lengthUnit, value); }
        public ForceUnits ForceUnit { get => _forceUnit; set => Set(ref _forceUnit, value); }
        public VelocityUnits VelocityUnit { get => _velocityUnit; set => Set(ref _velocityUnit, value); }
        public AccelerationUnits AccelerationUnit { get => _accelerationUnit; set => Set(ref _accelerationUnit, value); }
        public PercentageUnits PercentageUnit { get => _percentageUnit; set => Set(ref _percentageUnit, value); }
        public AngleUnits AngleUnit { get => _angleUnit; set => Set(ref _angleUnit, value); }
        public AngularVelocityUnits AngularVelocityUnit { get => _angularVelocityUnit; set => Set(ref _angularVelocityUnit, value); }
        public AngularAccelerationUnits AngularAccelerationUnit { get => _angularAccelerationUnit; set => Set(ref _angularAccelerationUnit, value); }
        public TimeUnits TimeUnit { get => _timeUnit; set => Set(ref _timeUnit, value); }
        public MassUnits MassUnit { get => _massUnit; set => Set(ref _massUnit, value); }
        public TorsionalElasticityUnits TorsionalElasticityUnit { get => _torsionalElasticityUnit; set => Set(ref _torsionalElasticityUnit, value); }
        public LinearElasticityUnits LinearElasticityUnit { get => _linearElasticityUnit; set => Set(ref _linearElasticityUnit, value); }
        public TemperatureUnits TemperatureUnit { get => _temperatureUnit; set => Set(ref _temperatureUnit, value); }
        public FrequencyUnits FrequencyUnit { get => _frequencyUnit; set => Set(ref _frequencyUnit, value); }
        public PressureUnits PressureUnit { get => _pressureUnit; set => Set(ref _pressureUnit, value); }
        public CurrencyUnits CurrencyUnit { get => _currencyUnit; set => Set(ref _currencyUnit, value); }

        /// <summary>
        /// The value is divided by the size of one shown unit. For example, pi/2 rad with Degree
        /// selected gives 90.
        /// </summary>
        public double Convert(double value, UnitType type)
        {
            // Temperature uses an offset, not a factor; internally it is Celsius.
            if (type == UnitType.Temperature) return FromCelsius(value);
            return value / Factor(type);
        }

        public double ConvertBack(double value, UnitType type)
        {
            if (type == UnitType.Temperature) return ToCelsius(value);
            return value * Factor(type);
        }

        /// <summary>Size of one selected unit in internal units.</summary>
        private double Factor(UnitType type)
        {
            const double deg = System.Math.PI / 180d;
            switch (type)
            {
                case UnitType.Length: return Length(_lengthUnit);
                // Tables are indexed by the enum's integer value, so enum order must match the
                // table. A value past the end throws IndexOutOfRangeException.
                case UnitType.Force: return new[] { 1e-3, 1, 1e3, 1e6 }[(int)_forceUnit];
                // KilometerPerHour is handled before the table: 1e6 / 3600 is about 277.78 mm/s
                // per km/h.
                case UnitType.Velocity: return _velocityUnit == VelocityUnits.KilometerPerHour ? 1e6 / 3600d : new[] { 1, 1000, 25.4, 914.4 }[(int)_velocityUnit];
                // 1e6 / 3600^2 is about 0.0772 mm/s^2 per km/h^2.
                case UnitType.Acceleration: return _accelerationUnit == AccelerationUnits.KilometersPerHourSquare ? 1e6 / (3600d * 3600d) : new[] { 1, 1000, 25.4, 914.4 }[(int)_accelerationUnit];
                // Internal values are decimals, so 0.25 shows as 25 in Percent.
                case UnitType.Percentage: return _percentageUnit == PercentageUnits.Percent ? 0.01 : 1;
                case UnitType.Angle: return _angleUnit == AngleUnits.Degree ? deg : 1;
                case UnitType.AngularVelocity: return _angularVelocityUnit == AngularVelocityUnits.DegreePerSecond ? deg : 1;
                case UnitType.AngularAcceleration: return _angularAccelerationUnit == AngularAccelerationUnits.DegreePerSecondSquare ? deg : 1;
                case UnitType.Time: return new[] { 1e-3, 1, 60, 3600 }[(int)_timeUnit];
                case UnitType.Mass: return _massUnit == MassUnits.Gramm ? 1e-3 : 1;
                case UnitType.TorsionalElasticity: return _torsionalElasticityUnit == TorsionalElasticityUnits.DegreePerNewtonMeter ? deg : 1;
                case UnitType.LinearElasticity: return new[] { 1, 1000, 25.4 }[(int)_linearElasticityUnit];
                // Kinds without a case, such as frequency, pressure and currency, pass through
                // unchanged.
                default: return 1;
            }
        }

        private static double Length(LengthUnits unit) => new[] { 1e-3, 1, 10, 1000, 25.4, 914.4 }[(int)unit];

        private double FromCelsius(double c)
        {
            switch (_temperatureUnit)
            {
                // For example, 100 °C gives 212 °F.
                case TemperatureUnits.Fahrenheit: return c * 9d / 5d + 32;
                case TemperatureUnits.Kelvin: return c + 273.15;
                default: return c;
            }
        }

        private double ToCelsius(double v)
        {
            switch (_temperatureUnit)
            {
                case TemperatureUnits.Fahrenheit: return (v - 32) * 5d / 9d;
                case TemperatureUnits.Kelvin: return v - 273.15;
                default: return v;
            }
        }

        private void Set<T>(ref T field, T value)
        {
            // The event fires only when the value actually changes.
            if (Equals(field, value)) return;
            field = value;
            UnitSystemChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
