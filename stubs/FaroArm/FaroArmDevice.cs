// Stand-in for the FaroArm hardware behind the FARO USB driver (not served): the arms plugged in on this machine.
// A plain device: it holds the pose, joints, buttons, probe, scanner and battery state that is set on it (by the
// driver calls or by whoever plays the operator) and the driver stand-ins report from that state.
using System.Collections.Generic;

namespace FAROATLSERVERAPP5Lib
{
	public class FaroArmDevice
	{
		/// <summary>Arms plugged in and initialized by the driver.</summary>
		public static readonly List<FaroArmDevice> Attached = new List<FaroArmDevice>();

		public FaroArmDevice(string serialNumber) { SerialNumber = serialNumber; }

		public string SerialNumber { get; }
		public int Handle { get; internal set; }
		public int Joints = 7, Build, FirmwareVersion;
		/// <summary>Probe tip in the arm's native unit (inch) and its ZXZ Euler angles (degrees).</summary>
		public double X, Y, Z, A, B, C;
		public double[] JointAngles = new double[7];
		/// <summary>Button bits: 0x1 back, 0x2 measure, 0x4 datum.</summary>
		public int Buttons, EndStops;
		public double Temperature = 20;
		public double BatteryVoltage, BatteryCurrent, BatteryPercent;
		public bool HasBattery;
		/// <summary>Hard probe on the arm: diameter (native unit), calibration errors and travel.</summary>
		public double ProbeDiameter, ProbeError, ProbeMaxError;
		public ProbeType ProbeType;
		public int ProbeTravel;
		public bool IProbeCapable, UseIProbes;
		/// <summary>Laser line probe: fitted, switched on, and the line it sees (scanner frame, native unit).</summary>
		public bool ScannerFitted, ScannerEnabled;
		public int ScannerRevision;
		public double[] LineX = new double[0], LineY = new double[0], LineZ = new double[0];
		/// <summary>Unit scale the driver multiplies readings by (set by the application).</summary>
		public double UnitScale = 1;
		public int ConnectionType;
		public string RunHours = "";
		public int Cycles;
	}
}
