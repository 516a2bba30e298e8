// Stand-in for the FARO tracker SDK (FARO.DeviceInterface): the listener bases and their events, as the add-in overrides them.
namespace FARO.DeviceInterface
{
	public class TrackerEvent
	{
		private readonly object _source;
		public TrackerEvent(object source) { _source = source; }
		public object getSource() => _source;
	}

	public class ConnectEvent : TrackerEvent
	{
		private readonly bool _connected;
		public ConnectEvent(object source, bool connected) : base(source) { _connected = connected; }
		public bool isConnected() => _connected;
	}

	public class CommandCompleteEvent : TrackerEvent
	{
		private readonly TrackerException _ex;
		public CommandCompleteEvent(object source, TrackerException ex) : base(source) { _ex = ex; }
		public TrackerException getRelatedException() => _ex;
	}

	public class StatusEvent : TrackerEvent
	{
		private readonly Status _status;
		public StatusEvent(object source, Status status) : base(source) { _status = status; }
		public Status getStatus() => _status;
	}

	public class ChangeEvent : TrackerEvent
	{
		private readonly Change _change;
		public ChangeEvent(object source, Change change) : base(source) { _change = change; }
		public Change getChange() => _change;
	}

	public class ApplicationEvent : TrackerEvent
	{
		private readonly string _name;
		private readonly bool _running;
		public ApplicationEvent(object source, string name, bool running) : base(source) { _name = name; _running = running; }
		public string getAppName() => _name;
		public bool isAppRunning() => _running;
	}

	public class MeasureDataEvent : TrackerEvent { public MeasureDataEvent(object source) : base(source) { } }
	public class BkndMeasureDataEvent : TrackerEvent { public BkndMeasureDataEvent(object source) : base(source) { } }

	public class ProbeButtonEvent : TrackerEvent
	{
		private readonly int _id, _status;
		public ProbeButtonEvent(object source, int id, int status) : base(source) { _id = id; _status = status; }
		public int getId() => _id;
		/// <summary>1 pressed, 0 released.</summary>
		public int getStatus() => _status;
	}

	public class BusyEvent : TrackerEvent
	{
		private readonly bool _measuring;
		public BusyEvent(object source, bool measuring) : base(source) { _measuring = measuring; }
		public bool getMeasureState() => _measuring;
	}

	public abstract class ConnectListener { public abstract void connectionChanged(ConnectEvent e); }
	public abstract class CommandCompleteListener { public abstract void commandComplete(CommandCompleteEvent e); }
	public abstract class StatusListener { public abstract void statusChanged(StatusEvent e); }
	public abstract class ChangeListener { public abstract void changeOccurred(ChangeEvent e); }
	public abstract class ApplicationListener { public abstract void stateChanged(ApplicationEvent e); }
	public abstract class MeasureDataListener { public abstract void dataAvailable(MeasureDataEvent e); }
	public abstract class BkndMeasureDataListener { public abstract void dataAvailable(BkndMeasureDataEvent e); }
	public abstract class ProbeButtonListener { public abstract void buttonStatusChanged(ProbeButtonEvent e); }
	public abstract class BusyListener { public abstract void stateChanged(BusyEvent e); }
}
