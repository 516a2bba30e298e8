// Stand-in for the FARO tracker SDK (FARO.TrackerDeviceInterface): the firmware version type.
namespace FARO.TrackerDeviceInterface
{
	public class Version
	{
		private readonly int _major, _minor;
		public Version(int major, int minor) { _major = major; _minor = minor; }
		public int majorNumber() => _major;
		public int minorNumber() => _minor;
	}
}
