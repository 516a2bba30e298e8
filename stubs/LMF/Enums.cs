// Stand-in for the LMF tracker SDK's enumerations (LMF.Tracker.Enums, LMF.Units): the members the add-ins name.
namespace LMF.Tracker.Enums
{
    public enum EMeasurementStatus { Invalid, NotReady, ReadyToMeasure, StartingMeasurement, MeasurementInProgress, Measuring, Waiting, Completed, Failed, Killed }
    public enum EMeteoSource { Hardware, Manual }
    public enum EPowerSource { Unknown, AC, Outlet, Battery, InternalBattery, ExternalBattery, BoardPower }
    public enum EAccuracy { Fast, Standard, Precise }
    public enum EFace { Face1, Face2 }
    public enum EButtonAction { ButtonDown, ButtonUp }
    public enum ERemoteButton { ButtonA, ButtonB, ButtonC, ButtonD }
}

namespace LMF.Units
{
    public enum ETemperatureUnit { Celsius, Fahrenheit }
    public enum EPressureUnit { Pa, Millibar, InchHg }
    public enum EAngleUnit { Degrees, Radian, Gon }
    public enum ELengthUnit { Millimeter, Meter, Inch }
    public enum EHumidityUnit { RelativeHumidity, Percent }
    public enum ETimeUnit { Ticks, Microsecond, Millisecond, Second }
    public enum EPercentUnit { Percent, Fraction }
    public enum ECoordinateType { Spherical, Cartesian, Sensor, UserCoordinateSystem }
    public enum ERotationType { EulerZYX, Quaternion }
}
