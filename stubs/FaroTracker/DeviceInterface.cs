// Stand-in for the FARO tracker SDK (FARO.DeviceInterface, a Java-backed .NET bridge; not served).
// Only the members the Faro Tracker add-in calls. A plain device: the tracker keeps the state the add-in
// sets (connection, motors, target type, beam position from move/home, event rate, listeners) and every
// reading is derived from that state: measured points are the beam position, the level is the tilt set on
// the tracker, the weather is the tracker's environment. Measurements stream from a background thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace FARO.DeviceInterface
{
	/// <summary>Exception of the Java bridge.</summary>
	public class JException : Exception
	{
		public JException(string message) : base(message) { }
	}

	public class TrackerException : Exception
	{
		public TrackerException(string text) : base(text) { }
		public string getText() => Message;
	}

	public class AbortedException : TrackerException
	{
		public AbortedException(string text) : base(text) { }
	}

	/// <summary>Java Boolean as handed through Change.getRelatedData.</summary>
	public class JBoolean
	{
		private readonly bool _value;
		public JBoolean(bool value) { _value = value; }
		public bool getBoolean() => _value;
	}

	/// <summary>Java object array.</summary>
	public class JObjectArray
	{
		private readonly object[] _items;
		public JObjectArray(IEnumerable<object> items) { _items = items.ToArray(); }
		public int numElements => _items.Length;
		public object getElement(int i) => _items[i];
	}

	/// <summary>SDK configuration: where the Java runtime lives.</summary>
	public static class Cfg
	{
		public static string InstallDir { get; private set; }

		public static void setInstallDir(string dir)
		{
			if (!System.IO.Directory.Exists(dir))
				throw new JException("No Java runtime in " + dir);
			InstallDir = dir;
		}
	}

	// ---- targets and probes ----
	public abstract class TargetType { }

	public class SMRTargetType : TargetType
	{
		private readonly double _diameter;
		public SMRTargetType(double diameter) { _diameter = diameter; }
		public double getDiameter() => _diameter;
	}

	public class MirrorTargetType : TargetType { }

	public class SixDofTargetType : TargetType { }

	/// <summary>Which distance meter a radius offset is asked for.</summary>
	public class ADMOnly { }

	public class WindowedSMRTargetType : TargetType
	{
		private readonly double _diameter;
		public WindowedSMRTargetType(double diameter) { _diameter = diameter; }
		public double getDiameter() => _diameter;
		/// <summary>Distance from the window's optical centre to the ball centre: the ball radius.</summary>
		public double getRadiusOffset(ADMOnly meter) => _diameter / 2;
	}

	public class Probe
	{
		private readonly double _diameter;
		public Probe(double diameter) { _diameter = diameter; }
		public double getDiameter() => _diameter;
	}

	// ---- measurement configuration ----
	public abstract class Filter { }
	public class AverageFilter : Filter { }
	public class NullFilter : Filter { }
	public class StdDevFilter : Filter { }

	public abstract class StartTrigger { }
	public class NullStartTrigger : StartTrigger { }

	public abstract class ContinuousTrigger { }

	public class IntervalTrigger : ContinuousTrigger
	{
		public readonly double Interval;
		public IntervalTrigger(double interval) { Interval = interval; }
	}

	public class DistanceTrigger : ContinuousTrigger
	{
		public readonly double Distance;
		public DistanceTrigger(double distance) { Distance = distance; }
	}

	public class MeasureCfg
	{
		public readonly int Samples;
		public readonly Filter Filter;
		public readonly StartTrigger Start;
		public readonly ContinuousTrigger Continue;

		public MeasureCfg(int samples, Filter filter, StartTrigger start, ContinuousTrigger cont)
		{
			Samples = samples;
			Filter = filter;
			Start = start;
			Continue = cont;
		}
	}

	// ---- data ----
	public class MeasurePointStdDev
	{
		private readonly double _d, _az, _zen;
		public MeasurePointStdDev(double d, double az, double zen) { _d = d; _az = az; _zen = zen; }
		public double distanceStdDev() => _d;
		public double azimuthStdDev() => _az;
		public double zenithStdDev() => _zen;
	}

	public class MeasurePointData
	{
		private readonly int _status;
		private readonly double _distance, _azimuth, _zenith, _time;
		private readonly double[] _rotation;
		private readonly MeasurePointStdDev _stdDev;

		public MeasurePointData(int status, double azimuth, double zenith, double distance, double[] rotation, double time, MeasurePointStdDev stdDev)
		{
			_status = status;
			_azimuth = azimuth;
			_zenith = zenith;
			_distance = distance;
			_rotation = rotation;
			_time = time;
			_stdDev = stdDev;
		}

		/// <summary>0 when the beam is on the target.</summary>
		public int status() => _status;
		public double distance() => _distance;
		public double azimuth() => _azimuth;
		public double zenith() => _zenith;
		public bool sixDofData() => _rotation != null;
		public double rotationA() => _rotation?[0] ?? 0;
		public double rotationB() => _rotation?[1] ?? 0;
		public double rotationC() => _rotation?[2] ?? 0;
		/// <summary>Seconds since the tracker started.</summary>
		public double time() => _time;
		public object statistics() => _stdDev;
	}

	public class WeatherInformation
	{
		private readonly double _t, _p, _h;
		public WeatherInformation(double temperature, double pressure, double humidity) { _t = temperature; _p = pressure; _h = humidity; }
		public double getAirTemperature() => _t;
		public double getAirPressure() => _p;
		/// <summary>Relative humidity as a fraction.</summary>
		public double getHumidity() => _h;
	}

	public class MaterialTemperatureData
	{
		private readonly double _t;
		public MaterialTemperatureData(double t) { _t = t; }
		public double temperature() => _t;
	}

	/// <summary>Level angles (radians) of the tracker's vertical axis.</summary>
	public class LevelData
	{
		private readonly double _rx, _ry, _rz;
		public LevelData(double rx, double ry, double rz) { _rx = rx; _ry = ry; _rz = rz; }
		public double getRX() => _rx;
		public double getRY() => _ry;
		public double getRZ() => _rz;
	}

	public class Status
	{
		private readonly int _code;
		private readonly bool _state;
		public Status(int code, bool state) { _code = code; _state = state; }
		public int getCode() => _code;
		public bool getState() => _state;
	}

	/// <summary>A change on the tracker. Codes used: 4 target type changed (TargetType), 5 probe adapter connected (JBoolean), 6 probe changed (Probe).</summary>
	public class Change
	{
		private readonly int _code;
		private readonly object _data;
		public Change(int code, object data) { _code = code; _data = data; }
		public int getCode() => _code;
		public object getRelatedData() => _data;
	}
}
