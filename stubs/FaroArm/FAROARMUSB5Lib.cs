// Stand-in for the FaroArm driver's dialog type library FAROARMUSB5Lib (not served): the driver's own windows
// (probe selection and calibration, hardware, temperature, diagnostics, scanner control). There is no driver UI
// here: each dialog closes at once as if the user pressed OK without a change.
namespace FAROARMUSB5Lib
{
	public interface FaroArmUsbDialogs5
	{
		int Probes(int handle, int option, object a, object b, object c, double scale, ref double diameter, ref string name);
		int HoleCalibration(int handle, int option, int flags, object a, object b);
		int SphereCalibration(int handle, int option, int flags, object a, object b);
		int PlaneCalibration(int handle, int option, int flags, object a, object b);
		int HardwareConfig(int handle, int option, int flags);
		int Temperature(int handle, int option);
		int Diagnostics(int handle, int option, int flags, double scale);
		int ScannerControl(int handle, int option, string parameters);
	}

	public class FaroArmUsbDialogs5Class : FaroArmUsbDialogs5
	{
		public int Probes(int handle, int option, object a, object b, object c, double scale, ref double diameter, ref string name) => 0;
		public int HoleCalibration(int handle, int option, int flags, object a, object b) => 0;
		public int SphereCalibration(int handle, int option, int flags, object a, object b) => 0;
		public int PlaneCalibration(int handle, int option, int flags, object a, object b) => 0;
		public int HardwareConfig(int handle, int option, int flags) => 0;
		public int Temperature(int handle, int option) => 0;
		public int Diagnostics(int handle, int option, int flags, double scale) => 0;
		public int ScannerControl(int handle, int option, string parameters) => 0;
	}
}
