// Stand-in for the FARO tracker SDK (FARO.DeviceInterface.Tracker): a plain tracker that keeps what the add-in
// sets and reports readings from it. The beam sits where home/move put it and the target follows it; every
// measured point is that beam position (radians, metres), sampled by a background thread at the trigger
// interval of the running measurement and handed out in batches of the measure event rate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace FARO.DeviceInterface
{
	public class Tracker
	{
		private readonly object _sync = new object();
		private readonly string _ip;
		private readonly DateTime _started = DateTime.UtcNow;
		private readonly List<object> _listeners = new List<object>();
		private readonly Queue<MeasurePointData> _fg = new Queue<MeasurePointData>(), _bg = new Queue<MeasurePointData>();
		private readonly List<string> _startedApps = new List<string>();
		private Thread _events;
		private MeasureCfg _fgCfg, _bgCfg;
		private DateTime _fgNext, _bgNext;
		private double[] _fgLast;
		private int _rate = 1;
		private bool _connected, _initialized, _motors, _sixDofEnabled, _followMe, _gestures, _busy, _blocking;
		private double _followMeRadius;
		private TargetType _target;
		private double _az, _zen, _dist;

		/// <summary>Beam position as set by home and move: azimuth and zenith in radians, distance in metres.</summary>
		public double HomeAzimuth, HomeZenith = Math.PI / 2, HomeDistance = 0.2;
		/// <summary>Whether the beam is on its target (measurements carry status 0).</summary>
		public bool BeamOnTarget = true;
		/// <summary>Tilt of the tracker's vertical axis (radians), what measureLevel reads.</summary>
		public double TiltX, TiltY;
		/// <summary>Environment at the tracker: air temperature (C), pressure (mmHg), relative humidity (fraction).</summary>
		public double AirTemperature = 20, AirPressure = 760, Humidity = 0.5;
		/// <summary>Material sensor reading, null when no sensor is plugged in.</summary>
		public double? MaterialTemperature;
		public bool SixDofCapable, LevelCapable = true, VideoCapable = true, FollowMeCapable = true, GesturesCapable = true;
		public Probe Probe;
		public bool ProbeAdapterConnected;
		public double ProbeBattery;
		public string SerialNumber = "", Applications = "";
		public List<TargetType> TargetTypes = new List<TargetType> { new SMRTargetType(0.0381), new SMRTargetType(0.022225), new SMRTargetType(0.0127), new MirrorTargetType() };

		public Tracker(string ip)
		{
			_ip = ip;
			_target = TargetTypes.FirstOrDefault();
			_az = HomeAzimuth; _zen = HomeZenith; _dist = HomeDistance;
		}

		/// <summary>
		/// The flag is stored but nothing reads it, so every command here runs to its end before
		/// returning and still raises commandComplete, unlike the SDK, where non-blocking calls
		/// return at once and complete later.
		/// </summary>
		public void setBlocking(bool on) => _blocking = on;

		/// <summary>
		/// Only the address is compared; user and password are ignored and nothing is opened,
		/// unlike the SDK, which connects to the tracker over the network.
		/// </summary>
		public void connect(string ip, string user, string password)
		{
			if (ip != _ip)
				throw new TrackerException("Tracker " + _ip + " cannot be reached at " + ip);
			_connected = true;
		}

		public void disconnect()
		{
			lock (_sync) { _fgCfg = _bgCfg = null; _busy = false; _connected = false; }
		}

		private void RequireConnected()
		{
			if (!_connected)
				throw new TrackerException("Not connected");
		}

		public void startAsync()
		{
			lock (_sync)
			{
				if (_events != null)
					return;
				_events = new Thread(EventLoop) { IsBackground = true, Name = "FARO tracker events" };
				_events.Start();
			}
		}

		public bool initialized() => _initialized;
		public bool readyToInitialize(bool checkTemperature) => _connected;

		/// <summary>
		/// The full flag is ignored and the call ends at once with the motors on, while
		/// initializing a real tracker takes time.
		/// </summary>
		public void initializeSmart(bool full)
		{
			RequireConnected();
			_initialized = _motors = true;
			Complete(null);
		}

		public bool motorsOn() => _motors;
		public void changeMotorState(bool on) { _motors = on; Complete(null); }
		public bool busy() => _busy;
		/// <summary>
		/// A fixed 2.0 whatever the device, where the SDK reports the real version.
		/// </summary>
		public TrackerDeviceInterface.Version version() => new TrackerDeviceInterface.Version(2, 0);
		public string getSerialNumber() => SerialNumber;

		// ---- listeners ----
		private void Add(object l) { lock (_sync) _listeners.Add(l); }
		private void Remove(object l) { lock (_sync) _listeners.Remove(l); }
		private List<T> Listeners<T>() { lock (_sync) return _listeners.OfType<T>().ToList(); }
		public void addBusyListener(BusyListener l) => Add(l);
		public void addCommandCompleteListener(CommandCompleteListener l) => Add(l);
		public void removeCommandCompleteListener(CommandCompleteListener l) => Remove(l);
		public void addApplicationListener(ApplicationListener l) => Add(l);
		public void addBkndMeasureDataListener(BkndMeasureDataListener l) => Add(l);
		public void removeBkndMeasureDataListener(BkndMeasureDataListener l) => Remove(l);
		public void addMeasureDataListener(MeasureDataListener l) => Add(l);
		public void addChangeListener(ChangeListener l) => Add(l);
		public void removeChangeListener(ChangeListener l) => Remove(l);
		public void addProbeButtonListener(ProbeButtonListener l) => Add(l);
		public void removeProbeButtonListener(ProbeButtonListener l) => Remove(l);

		private void Complete(TrackerException ex)
		{
			foreach (var l in Listeners<CommandCompleteListener>())
				l.commandComplete(new CommandCompleteEvent(this, ex));
		}

		private void Changed(int code, object data)
		{
			foreach (var l in Listeners<ChangeListener>())
				l.changeOccurred(new ChangeEvent(this, new Change(code, data)));
		}

		// ---- measuring ----
		public void setMeasureEventRate(int rate) => _rate = Math.Max(1, rate);
		public int getMeasureEventRate() => _rate;

		public void startBkndMeasurePoint(MeasureCfg cfg)
		{
			RequireConnected();
			lock (_sync) { _bgCfg = cfg; _bgNext = DateTime.UtcNow; }
		}

		public void startMeasurePoint(MeasureCfg cfg)
		{
			RequireConnected();
			lock (_sync) { _fgCfg = cfg; _fgNext = DateTime.UtcNow; _fgLast = null; _fg.Clear(); _busy = true; }
			foreach (var l in Listeners<BusyListener>())
				l.stateChanged(new BusyEvent(this, true));
		}

		public void stopMeasurePoint()
		{
			bool was;
			lock (_sync) { was = _fgCfg != null; _fgCfg = null; _busy = false; }
			if (!was)
				return;
			foreach (var l in Listeners<BusyListener>())
				l.stateChanged(new BusyEvent(this, false));
			Complete(null);
		}

		public JObjectArray readMeasurePointData(int count) { lock (_sync) return Take(_fg, count); }
		public JObjectArray readBkndMeasurePointData(int count) { lock (_sync) return Take(_bg, count); }

		private static JObjectArray Take(Queue<MeasurePointData> q, int count)
		{
			var items = new List<object>();
			while (q.Count > 0 && items.Count < count)
				items.Add(q.Dequeue());
			return new JObjectArray(items);
		}

		/// <summary>
		/// The samples argument is ignored, and every point has zero standard deviations and, with
		/// six degrees of freedom, zero rotations, whereas a real tracker averages the requested
		/// samples and reports their spread.
		/// </summary>
		private MeasurePointData Sample(int samples)
		{
			double[] rot = _sixDofEnabled && Probe != null ? new double[3] : null;
			return new MeasurePointData(BeamOnTarget ? 0 : 1, _az, _zen, _dist, rot, (DateTime.UtcNow - _started).TotalSeconds,
				new MeasurePointStdDev(0, 0, 0));
		}

		private static TimeSpan Interval(MeasureCfg cfg) =>
			TimeSpan.FromSeconds(Math.Max(0.005, (cfg.Continue as IntervalTrigger)?.Interval ?? 0.01));

		private void EventLoop()
		{
			while (true)
			{
				bool fgReady = false, bgReady = false;
				lock (_sync)
				{
					var now = DateTime.UtcNow;
					if (_bgCfg != null && now >= _bgNext)
					{
						_bg.Enqueue(Sample(_bgCfg.Samples));
						_bgNext = now + Interval(_bgCfg);
						bgReady = _bg.Count >= _rate;
					}
					if (_fgCfg != null && now >= _fgNext && BeamOnTarget)
					{
						var p = new[] { _az, _zen, _dist };
						var step = (_fgCfg.Continue as DistanceTrigger)?.Distance;
						if (step == null || _fgLast == null || Distance(_fgLast, p) >= step)
						{
							_fg.Enqueue(Sample(_fgCfg.Samples));
							_fgLast = p;
						}
						_fgNext = now + Interval(_fgCfg);
						fgReady = _fg.Count >= _rate;
					}
				}
				if (bgReady)
					foreach (var l in Listeners<BkndMeasureDataListener>())
						l.dataAvailable(new BkndMeasureDataEvent(this));
				if (fgReady)
					foreach (var l in Listeners<MeasureDataListener>())
						l.dataAvailable(new MeasureDataEvent(this));
				Thread.Sleep(5);
			}
		}

		private static double[] Xyz(double[] p) =>
			new[] { p[2] * Math.Sin(p[1]) * Math.Cos(p[0]), p[2] * Math.Sin(p[1]) * Math.Sin(p[0]), p[2] * Math.Cos(p[1]) };

		private static double Distance(double[] a, double[] b)
		{
			var x = Xyz(a); var y = Xyz(b);
			return Math.Sqrt(x.Zip(y, (u, v) => (u - v) * (u - v)).Sum());
		}

		public void abort()
		{
			bool was;
			lock (_sync) { was = _fgCfg != null; _fgCfg = null; _busy = false; }
			if (was)
				foreach (var l in Listeners<BusyListener>())
					l.stateChanged(new BusyEvent(this, false));
			Complete(new AbortedException("Command aborted"));
		}

		// ---- motion ----
		public void home(bool keepTarget)
		{
			RequireConnected();
			lock (_sync) { _az = HomeAzimuth; _zen = HomeZenith; _dist = HomeDistance; BeamOnTarget = true; }
			Complete(null);
		}

		/// <summary>Points the beam: azimuth and zenith in degrees, distance in metres (relative adds to the current position).</summary>
		public void move(double azimuth, double zenith, double distance, bool relative)
		{
			RequireConnected();
			if (!_motors)
			{
				Complete(new TrackerException("Motors off"));
				return;
			}
			lock (_sync)
			{
				double az = azimuth * Math.PI / 180, zen = zenith * Math.PI / 180;
				_az = relative ? _az + az : az;
				_zen = relative ? _zen + zen : zen;
				_dist = relative ? _dist + distance : distance;
			}
			Complete(null);
		}

		/// <summary>Searches for the target around the beam: the target that follows the beam is found there.</summary>
		public void search(double radius) => search(radius, _dist);
		/// <summary>
		/// Radius and distance are ignored and the search always succeeds, while a real search can
		/// end without finding a target.
		/// </summary>
		public void search(double radius, double approximateDistance)
		{
			RequireConnected();
			BeamOnTarget = true;
			Complete(null);
		}
		public void searchUsingCamera() => search(0);

		/// <summary>Backsight: same line of sight through the other face.</summary>
		public void toggleSightOrientation()
		{
			lock (_sync) { _az += Math.PI; _zen = 2 * Math.PI - _zen; }
			Complete(null);
		}

		// ---- level, weather ----
		public bool levelCapable() => LevelCapable;
		public LevelData measureLevel()
		{
			RequireConnected();
			if (!LevelCapable)
				throw new TrackerException("No level on this tracker");
			return new LevelData(TiltX, TiltY, 0);
		}
		public WeatherInformation getWeatherInfo() => new WeatherInformation(AirTemperature, AirPressure, Humidity);
		public MaterialTemperatureData measureMaterialTemperature() => MaterialTemperature == null ? null : new MaterialTemperatureData(MaterialTemperature.Value);

		// ---- targets, probes ----
		public JObjectArray availableTargetType() => new JObjectArray(TargetTypes);
		public TargetType targetType() => _target;
		public void changeTargetType(TargetType t)
		{
			_target = t;
			Changed(4, t);
		}
		public bool sixDofCapable() => SixDofCapable;
		public bool sixDofEnabled() => _sixDofEnabled;
		public void changeSixDofEnableState(bool on) => _sixDofEnabled = on && SixDofCapable;
		public Probe probe() => Probe;
		public bool probeAdapterConnected() => ProbeAdapterConnected;
		public double probeBatteryChargeRemaining() => ProbeBattery;

		// ---- follow-me, gestures, video ----
		public bool videoCapable() => VideoCapable;
		public bool isFollowMeCapable() => FollowMeCapable;
		public bool isFollowMeOn() => _followMe;
		public void changeFollowMeState(bool on) => _followMe = on && FollowMeCapable;
		public double getFollowMeSearchRadius() => _followMeRadius;
		public void changeFollowMeSearchRadius(double r) => _followMeRadius = r;
		public bool gesturesCapable() => GesturesCapable;
		public bool gestureRecognitionOn() => _gestures;
		public void changeGestureState(bool on) => _gestures = on && GesturesCapable;

		// ---- applications ----
		public JObjectArray availableApplications() =>
			new JObjectArray(Applications.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
		public JObjectArray startedApplications() { lock (_sync) return new JObjectArray(_startedApps.ToList()); }

		/// <summary>Runs an application: it starts, reports itself, and ends when it is done.</summary>
		public void startApplicationFrame(string name, string parameters)
		{
			// The parameters are ignored, and the application starts and ends inside this call, so
			// listeners get both events on the caller's thread before it returns.
			if (!Applications.Split(';').Contains(name))
				throw new TrackerException("No application " + name);
			lock (_sync) _startedApps.Add(name);
			foreach (var l in Listeners<ApplicationListener>())
				l.stateChanged(new ApplicationEvent(this, name, true));
			lock (_sync) _startedApps.Remove(name);
			foreach (var l in Listeners<ApplicationListener>())
				l.stateChanged(new ApplicationEvent(this, name, false));
		}
	}
}
