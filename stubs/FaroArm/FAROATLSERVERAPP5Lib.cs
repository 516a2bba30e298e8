// Stand-in for the FaroArm driver's COM type library FAROATLSERVERAPP5Lib (not served): only the members the
// Faro Arm add-in calls. The connect points read and write the FaroArmDevice state of the opened arm; an open
// arm streams its pose, buttons and (while the scanner is on) the scanner line to the extended connect points
// every 10 ms, as the driver's position events do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace FAROATLSERVERAPP5Lib
{
	public enum ProbeType { Ball = 0, Point = 1, Scanner = 2 }

	public struct LaserLineScannerSystemInfo
	{
		public int lDeviceRevision;
	}

	public delegate void _IFAROConnectPointEvents5_ReadDeviceUpdateEventHandler(double lfX, double lfY, double lfZ, double lfA, double lfB, double lfC,
		double lfE1, double lfE2, double lfE3, double lfE4, double lfE5, double lfE6, double lfE7, double lfTemperature, long lTimeStamp,
		int nEndStops, int nButtons, int nErrors, int nWaiting);
	public delegate void _IFaroDeviceManagementConnectPointEvents_OnDeviceConnectEventHandler(ref string serialNumber, int handle, int connectType);
	public delegate void _IFaroDeviceManagementConnectPointEvents_OnDeviceDisconnectEventHandler(ref string serialNumber, int handle, int connectType);
	public delegate void _IFaroDeviceManagementConnectPointEvents_OnPropertiesChangedEventHandler(bool showErrorDialogs, bool showInfoDialogs, bool showArmStatusDialogs, bool showTrayIcon);
	public delegate void _IFAROExtendedConnectPointEvents_OnUnitScaleChangedEventHandler(ref double unitScale);
	public delegate void _IFAROExtendedConnectPointEvents_OnPositionUpdate2EventHandler(object arrayX, object arrayY, object arrayZ,
		double lfX, double lfY, double lfZ, double lfA, double lfB, double lfC, int nButtons, double temperature, int timestamp);
	public delegate void _IFAROExtendedConnectPointEvents_OnProbeChangedEventHandler(bool iprobesEnabled, object status, object statusFlags,
		object positionX, object positionY, object positionZ, object diameter, object error, object maxError, object temperature,
		object temperatureCoefficient, object debounce, object calibrationTimeDate, object newProbeType, object newProbeName,
		object eulerA, object eulerB, object eulerC, object minAuxPortAssertTimeFilter);

	/// <summary>The driver process: open arms and the connect points listening to them.</summary>
	internal static class ArmServer
	{
		internal static readonly object Sync = new object();
		internal static readonly List<FAROExtendedConnectPointClass> Listeners = new List<FAROExtendedConnectPointClass>();
		private static readonly Dictionary<int, FaroArmDevice> Open = new Dictionary<int, FaroArmDevice>();
		private static readonly DateTime Started = DateTime.UtcNow;
		private static int _next;
		private static Thread _pump;

		internal static int Stamp => (int)(DateTime.UtcNow - Started).TotalMilliseconds;

		/// <summary>The open arm of a handle, while it is still plugged in.</summary>
		internal static FaroArmDevice Arm(int handle)
		{
			lock (Sync)
				return Open.TryGetValue(handle, out var arm) && FaroArmDevice.Attached.Contains(arm) ? arm : null;
		}

		internal static int OpenArm(string serial)
		{
			lock (Sync)
			{
				var arm = FaroArmDevice.Attached.FirstOrDefault(a => a.SerialNumber == serial);
				if (arm == null)
					return 0;
				arm.Handle = ++_next;
				Open[arm.Handle] = arm;
				if (_pump == null)
				{
					_pump = new Thread(Pump) { IsBackground = true, Name = "FaroArm driver" };
					_pump.Start();
				}
				return arm.Handle;
			}
		}

		internal static void CloseArm(int handle)
		{
			lock (Sync)
				Open.Remove(handle);
		}

		private static void Pump()
		{
			while (true)
			{
				List<FaroArmDevice> arms;
				List<FAROExtendedConnectPointClass> listeners;
				lock (Sync)
				{
					arms = Open.Values.Where(FaroArmDevice.Attached.Contains).ToList();
					listeners = Listeners.ToList();
				}
				foreach (var arm in arms)
				{
					double s = arm.UnitScale;
					bool line = arm.ScannerEnabled;
					object lx = line ? arm.LineX.Select(v => v * s).ToArray() : new double[0];
					object ly = line ? arm.LineY.Select(v => v * s).ToArray() : new double[0];
					object lz = line ? arm.LineZ.Select(v => v * s).ToArray() : new double[0];
					foreach (var l in listeners)
						l.RaisePosition(lx, ly, lz, arm.X * s, arm.Y * s, arm.Z * s, arm.A, arm.B, arm.C, arm.Buttons, arm.Temperature, Stamp);
				}
				Thread.Sleep(10);
			}
		}
	}

	public interface FAROConnectPoint5
	{
		event _IFAROConnectPointEvents5_ReadDeviceUpdateEventHandler ReadDeviceUpdate;
		int Open(string serialNumber);
		int Close(int handle);
		int SetUnitScale(int handle, double scale);
		int GetNumberOfJoints(int handle);
		int EnableReferenceDlg(int handle, int option);
		int GetFirmwareVersion(int handle, ref int build, ref int version);
		int GetLineScannerTransformation(int handle, ref double x, ref double y, ref double z, ref double sa, ref double sb, ref double sc,
			ref double aa, ref double ab, ref double ac, ref double ba, ref int validData);
		int GetProbe(int handle, ref string statusText, ref double positionX, ref double positionY, ref double positionZ, ref double diameter,
			ref double error, ref double maxError, ref int debounce, ref ProbeType probeType, ref double value1, ref double value2, ref int value3, ref double value4);
		int GetCameraSystemInfo(int handle, ref LaserLineScannerSystemInfo info);
		int GetLineScannerEnabled(int handle, ref int enabled);
		int SetLineScannerEnabled(int handle, int enabled);
		int ReadDevice(int handle, ref double lamda1, ref double lamda2, ref double jointsAsc, ref double x, ref double y, ref double z,
			ref double j1, ref double j2, ref double j3, ref double j4, ref double j5, ref double j6, ref double j7, ref double temperature,
			ref int timestamp, ref int endStops, ref int buttons, ref int errors, ref int waiting);
		int GetBatteryVoltage(int handle, ref double voltage, ref double current, ref double percent);
	}

	public class FAROConnectPoint5Class : FAROConnectPoint5
	{
		/// <summary>Device-read update (the add-in polls ReadDevice instead; nothing raises it here).</summary>
		public event _IFAROConnectPointEvents5_ReadDeviceUpdateEventHandler ReadDeviceUpdate;

		public int Open(string serialNumber) => ArmServer.OpenArm(serialNumber);
		public int Close(int handle) { ArmServer.CloseArm(handle); return 1; }

		public int SetUnitScale(int handle, double scale)
		{
			var arm = ArmServer.Arm(handle);
			if (arm == null)
				return 0;
			arm.UnitScale = scale;
			return 1;
		}

		/// <summary>Number of joints of the arm whose handle is given (0 for no such arm).</summary>
		public int GetNumberOfJoints(int handle) => ArmServer.Arm(handle)?.Joints ?? 0;
		public int EnableReferenceDlg(int handle, int option) => ArmServer.Arm(handle) == null ? 0 : 1;

		public int GetFirmwareVersion(int handle, ref int build, ref int version)
		{
			var arm = ArmServer.Arm(handle);
			if (arm == null)
				return 0;
			build = arm.Build;
			version = arm.FirmwareVersion;
			return 1;
		}

		/// <summary>Calibration of the line scanner: valid once a scanner is fitted (the stand-in keeps it at the probe).</summary>
		public int GetLineScannerTransformation(int handle, ref double x, ref double y, ref double z, ref double sa, ref double sb, ref double sc,
			ref double aa, ref double ab, ref double ac, ref double ba, ref int validData)
		{
			var arm = ArmServer.Arm(handle);
			if (arm == null)
				return 0;
			x = y = z = sa = sb = sc = aa = ab = ac = ba = 0;
			validData = arm.ScannerFitted ? 1 : 0;
			return 1;
		}

		public int GetProbe(int handle, ref string statusText, ref double positionX, ref double positionY, ref double positionZ, ref double diameter,
			ref double error, ref double maxError, ref int debounce, ref ProbeType probeType, ref double value1, ref double value2, ref int value3, ref double value4)
		{
			var arm = ArmServer.Arm(handle);
			if (arm == null)
				return 0;
			statusText = "OK";
			positionX = positionY = positionZ = 0;
			diameter = arm.ProbeDiameter * arm.UnitScale;
			error = arm.ProbeError;
			maxError = arm.ProbeMaxError;
			probeType = arm.ProbeType;
			value3 = arm.ProbeTravel;
			return 1;
		}

		public int GetCameraSystemInfo(int handle, ref LaserLineScannerSystemInfo info)
		{
			var arm = ArmServer.Arm(handle);
			if (arm == null || !arm.ScannerFitted)
				return 0;
			info.lDeviceRevision = arm.ScannerRevision;
			return 1;
		}

		public int GetLineScannerEnabled(int handle, ref int enabled)
		{
			var arm = ArmServer.Arm(handle);
			if (arm == null)
				return 0;
			enabled = arm.ScannerEnabled ? 1 : 0;
			return 1;
		}

		/// <summary>Switches the line scanner; only a fitted scanner can be switched on.</summary>
		public int SetLineScannerEnabled(int handle, int enabled)
		{
			var arm = ArmServer.Arm(handle);
			if (arm == null || (enabled != 0 && !arm.ScannerFitted))
				return 0;
			arm.ScannerEnabled = enabled != 0;
			return 1;
		}

		public int ReadDevice(int handle, ref double lamda1, ref double lamda2, ref double jointsAsc, ref double x, ref double y, ref double z,
			ref double j1, ref double j2, ref double j3, ref double j4, ref double j5, ref double j6, ref double j7, ref double temperature,
			ref int timestamp, ref int endStops, ref int buttons, ref int errors, ref int waiting)
		{
			var arm = ArmServer.Arm(handle);
			if (arm == null)
				return 0;
			double s = arm.UnitScale;
			x = arm.X * s; y = arm.Y * s; z = arm.Z * s;
			var j = arm.JointAngles;
			j1 = j[0]; j2 = j[1]; j3 = j[2]; j4 = j[3]; j5 = j[4]; j6 = j[5]; j7 = j[6];
			temperature = arm.Temperature;
			timestamp = ArmServer.Stamp;
			endStops = arm.EndStops;
			buttons = arm.Buttons;
			errors = waiting = 0;
			return 1;
		}

		public int GetBatteryVoltage(int handle, ref double voltage, ref double current, ref double percent)
		{
			var arm = ArmServer.Arm(handle);
			if (arm == null || !arm.HasBattery)
				return 0;
			voltage = arm.BatteryVoltage;
			current = arm.BatteryCurrent;
			percent = arm.BatteryPercent;
			return 1;
		}
	}

	public interface FAROExtendedConnectPoint
	{
		event _IFAROExtendedConnectPointEvents_OnPositionUpdate2EventHandler OnPositionUpdate2;
		event _IFAROExtendedConnectPointEvents_OnUnitScaleChangedEventHandler OnUnitScaleChanged;
		event _IFAROExtendedConnectPointEvents_OnProbeChangedEventHandler OnProbeChanged;
		int GetConnectionType(int handle, ref int type);
		int GetDeviceRunTime(int handle, out string hours, out int cycles);
		bool IsIProbeCapable(int handle);
		bool GetUseIProbes(int handle);
		bool SetUseIProbes(int handle, bool on);
		bool GetIProbeStatus(int handle, ref int status, ref int statusFlags, bool refresh);
	}

	public class FAROExtendedConnectPointClass : FAROExtendedConnectPoint
	{
		private _IFAROExtendedConnectPointEvents_OnPositionUpdate2EventHandler _position;

		public FAROExtendedConnectPointClass()
		{
			lock (ArmServer.Sync)
				ArmServer.Listeners.Add(this);
		}

		public event _IFAROExtendedConnectPointEvents_OnPositionUpdate2EventHandler OnPositionUpdate2
		{
			add { lock (ArmServer.Sync) _position += value; }
			remove { lock (ArmServer.Sync) _position -= value; }
		}
		public event _IFAROExtendedConnectPointEvents_OnUnitScaleChangedEventHandler OnUnitScaleChanged;
		public event _IFAROExtendedConnectPointEvents_OnProbeChangedEventHandler OnProbeChanged;

		internal void RaisePosition(object lx, object ly, object lz, double x, double y, double z, double a, double b, double c, int buttons, double t, int stamp)
		{
			_IFAROExtendedConnectPointEvents_OnPositionUpdate2EventHandler h;
			lock (ArmServer.Sync)
				h = _position;
			h?.Invoke(lx, ly, lz, x, y, z, a, b, c, buttons, t, stamp);
		}

		public int GetConnectionType(int handle, ref int type)
		{
			var arm = ArmServer.Arm(handle);
			if (arm == null)
				return 0;
			type = arm.ConnectionType;
			return 1;
		}

		public int GetDeviceRunTime(int handle, out string hours, out int cycles)
		{
			var arm = ArmServer.Arm(handle);
			hours = arm?.RunHours ?? "";
			cycles = arm?.Cycles ?? 0;
			return arm == null ? 0 : 1;
		}

		public bool IsIProbeCapable(int handle) => ArmServer.Arm(handle)?.IProbeCapable ?? false;
		public bool GetUseIProbes(int handle) => ArmServer.Arm(handle)?.UseIProbes ?? false;

		public bool SetUseIProbes(int handle, bool on)
		{
			var arm = ArmServer.Arm(handle);
			if (arm == null || !arm.IProbeCapable)
				return false;
			arm.UseIProbes = on;
			return true;
		}

		public bool GetIProbeStatus(int handle, ref int status, ref int statusFlags, bool refresh)
		{
			var arm = ArmServer.Arm(handle);
			if (arm == null || !arm.UseIProbes)
				return false;
			status = 1;
			statusFlags = 0;
			return true;
		}
	}

	public interface FaroDeviceManagementConnectPoint
	{
		event _IFaroDeviceManagementConnectPointEvents_OnDeviceConnectEventHandler OnDeviceConnect;
		event _IFaroDeviceManagementConnectPointEvents_OnDeviceDisconnectEventHandler OnDeviceDisconnect;
		event _IFaroDeviceManagementConnectPointEvents_OnPropertiesChangedEventHandler OnPropertiesChanged;
		bool GetListOfIntializedDevices(ref object serialNumbers);
	}

	public class FaroDeviceManagementConnectPointClass : FaroDeviceManagementConnectPoint
	{
		public event _IFaroDeviceManagementConnectPointEvents_OnDeviceConnectEventHandler OnDeviceConnect;
		public event _IFaroDeviceManagementConnectPointEvents_OnDeviceDisconnectEventHandler OnDeviceDisconnect;
		public event _IFaroDeviceManagementConnectPointEvents_OnPropertiesChangedEventHandler OnPropertiesChanged;

		/// <summary>Serial numbers of the arms plugged in; false when there are none.</summary>
		public bool GetListOfIntializedDevices(ref object serialNumbers)
		{
			lock (ArmServer.Sync)
			{
				var serials = FaroArmDevice.Attached.Select(a => a.SerialNumber).ToArray();
				serialNumbers = serials;
				return serials.Length > 0;
			}
		}
	}
}
