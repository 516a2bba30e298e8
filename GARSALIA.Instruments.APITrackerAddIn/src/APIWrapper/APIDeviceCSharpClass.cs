/*
 * Exposes a native tracker interop library to managed callers through InterfaceAPIDevice. Each
 * interface member is implemented explicitly, so callers reach it only through an
 * InterfaceAPIDevice reference, and it forwards its arguments to a same-named P/Invoke
 * declaration, returning the native int or bool unchanged. Only ConnectFunc and HomeFunc add
 * behavior: on a nonzero code they ask the native library to display its error message, and they
 * catch managed exceptions around the call (such as a missing DLL or entry point), log them and
 * return -1. Structs passed by ref are filled in place by native code, so callers read results
 * from those arguments after the call returns.
 */
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Logging;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace APIWrapper
{
    /// <summary>
    /// Every call goes to static externs and the class keeps no instance fields, so any number of
    /// instances share the one native library loaded into the process.
    /// </summary>
    public class APIDeviceCSharpClass : InterfaceAPIDevice
    {
        #region Logger
        /// <summary>
        /// Static and readonly, so it is created once for the type; only ConnectFunc and HomeFunc
        /// write to it.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("APIWrapperClass");
        #endregion
        #region APIInteropDLL Imports

        /// <summary>
        /// The delegate is marshaled as a native function pointer, and the marshaler does not keep
        /// it alive, so the caller must hold a reference to it for as long as native code may
        /// invoke it.
        /// </summary>
        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll", EntryPoint = "Connect", CharSet = CharSet.Unicode)]
        private static extern int Connect([MarshalAs(UnmanagedType.FunctionPtr)] taskCallBackDelegate del);   // Connect & Initialize

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int Home(int x);                                  // Goto Home. 1 non-ATR, 2 ATR

        /// <summary>
        /// The struct is passed by reference, so native code reads the jog request from the
        /// caller's own variable and can write back into it.
        /// </summary>
        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int JogBy(ref TARGET_JOG gg);						// JogBy

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int Disconnect();                                 // Disconnect

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int OpenIVisionDlg();

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int ToggleCameraForBeamCatch(bool on);

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int EnableCamera(long avgTime);

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private extern static int StartCamera(int numberOfTimes); // Stares the camera and fills the buffers with 300+300 shots. Use IIVisionGetIMData() to get the n'th shot data

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int GetRTData(ref REALTIME_INFO rtInfo);

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int JogTo(ref TARGET_EXTENDED tarEx);

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int TargetSearch(float fEstDis);              // Search 1.5m,2.0m,2.5m sphere by distance

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int AccSearch();                                  // Point to starting position

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int GetModel(ref APIDEVICE_MODEL eModel);

        /// <summary>
        /// Cdecl with Unicode, so the StringBuilder is marshaled as a wide-character buffer sized
        /// by its Capacity; the caller sets Capacity before the call so native code has room to
        /// write the type string.
        /// </summary>
        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int getTrackerType(StringBuilder trackerTypeStr, ref TRACKER_TYPE type);

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int VirtualLevel();                               // Virtual Level

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int AbortTask();

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int BKSightOperation();

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int BKSightChecking();

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int getBKCheckingResult(ref D_VECTOR4 dv4, ref D_VECTOR2 dv2, ref bool chkPass);

        /// <summary>
        /// hDone is passed by ref so native code can write a handle back into the caller's
        /// variable; the measured values come back later through getSigmaMeasurement's ref
        /// arguments.
        /// </summary>
        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int startSigmaMeasure(ulong avgTime, ref IntPtr hDone, int sigma);

        /// <summary>
        /// Each ref bool here uses default bool marshaling, a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int getSigmaMeasurement(ref D_VECTOR3 result, ref bool bDone, ref bool bValid, ref double average, ref double max, ref double rms);

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int TrackerCommandTrigger();                      // controller button trigger

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int StartStreaming(IntPtr p);                     // Streaming

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int StopStreaming();                              // Streaming

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int getVirtualLevelFrame(ref double xx, ref double yy);

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int applyVirtualLevel(double xx, double yy);

        /// <summary>
        /// No CharSet is given, so the default Ansi marshaling sends the path as a narrow-character
        /// string, unlike Connect and getTrackerType, which declare Unicode.
        /// </summary>
        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int PassPath(string p);

        /// <summary>
        /// The four address bytes are passed as separate arguments in the order given, for example
        /// 192, 168, 0, 10 for the address 192.168.0.10.
        /// </summary>
        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int PassIP(byte zero, byte one, byte two, byte three);

        /// <summary>
        /// The id pointer is passed as is, so the caller supplies the memory native code writes the
        /// stylus id into; the other outputs are filled through the ref arguments.
        /// </summary>
        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int getActiveProbeStylus(ref F_VECTOR4 tipoffset, ref float diameter, IntPtr id, ref bool isVertical, ref uint tipPos);

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int startDynaDisMeasure(float fDis, bool bWarning);

        /// <summary>
        /// Returns bool rather than an int code; with default marshaling the native 4-byte BOOL
        /// becomes true on any nonzero value.
        /// </summary>
        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern bool getMeasurement(ref D_VECTOR4 dv4);

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int startRateFilterMeasure(int iPeriod, bool bWarning);

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern bool getRateFilterMeasurement(ref D_VECTOR4 dv4);

        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll")]
        private static extern int stopMeasure();

        /// <summary>
        /// Declared Cdecl, while most imports here keep the default platform calling convention, so
        /// each declaration must match how its native export is built.
        /// </summary>
        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int setEnvironment(float fAirPressure, float fAirTemperature,
                    float fHumidity, bool bUseSensorReading, uint dwUpdateRate);

        /// <summary>
        /// Returns nothing; it is the only way these wrappers surface a native error code as a
        /// message.
        /// </summary>
        [DllImport("GARSALIA.Instruments.APIInteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void DisplayAPIErrorMessage(int errorCode);
        #endregion

        #region InterfaceAPIDevice functions

        /// <summary>
        /// Inside an explicit interface implementation the simple name PassPath cannot bind to the
        /// interface member, so this call resolves to the private static extern and does not
        /// recurse; the other forwarding members rely on the same rule.
        /// </summary>
        int InterfaceAPIDevice.PassPath(string p)
        {
            return PassPath(p);
        }

        int InterfaceAPIDevice.PassIP(byte zero, byte one, byte two, byte three)
        {
            return PassIP(zero, one, two, three);
        }

        int InterfaceAPIDevice.ConnectFunc(taskCallBackDelegate del)
        {
            try
            {
                // Zero from the native call means success; any other value is treated as an error
                // code.
                int result = Connect(del);
                if (result != 0)
                {
                    // The error is shown, yet the same code is still returned so callers can
                    // branch on it.
                    DisplayAPIErrorMessage(result);
                }
                else
                {
                    // This pause blocks the calling thread for 1.5 seconds and happens only on a
                    // successful connect.
                    Thread.Sleep(1500); // extra wait after connect needed by the tracker
                }
                return result;
            }
            catch (System.Exception e)
            {
                // The exception is swallowed after logging at debug level, and control falls
                // through to return -1 so callers still see a nonzero failure.
                logger.Debug("Exception: " + e.Message);
            }
            return -1;
        }

        /// <summary>
        /// Follows the same pattern as ConnectFunc, without the post-call wait.
        /// </summary>
        int InterfaceAPIDevice.HomeFunc(int x)
        {
            try
            {
                // The caller's mode value goes through unchecked; Home's declaration lists the
                // accepted values.
                int result = Home(x);
                if (result != 0)
                {
                    DisplayAPIErrorMessage(result);
                }
                return result;
            }
            catch (System.Exception e)
            {
                logger.Debug("Exception: " + e.Message);
            }
            return -1;
        }

        int InterfaceAPIDevice.Disconnect()
        {
            return Disconnect();
        }

        int InterfaceAPIDevice.OpenIVisionDlg()
        {
            return OpenIVisionDlg();
        }

        int InterfaceAPIDevice.ToggleCameraForBeamCatch(bool on)
        {
            return ToggleCameraForBeamCatch(on);
        }

        /// <summary>
        /// A C# long is 64 bits, and the value is forwarded without conversion.
        /// </summary>
        int InterfaceAPIDevice.EnableCamera(long avgTime)
        {
            return EnableCamera(avgTime);
        }

        int InterfaceAPIDevice.StartCamera(int avgTime)
        {
            return StartCamera(avgTime);
        }

        int InterfaceAPIDevice.JogBy(ref TARGET_JOG jog)
        {
            return JogBy(ref jog); // Synch if bWait set.
        }

        int InterfaceAPIDevice.GetRTData(ref REALTIME_INFO rtInfo)  // use to read the real time data obtained while searching, useful incase not able to read from the callback
        {
            return GetRTData(ref rtInfo);
        }

        int InterfaceAPIDevice.JogTo(ref TARGET_EXTENDED jog)       // TargetMove
        {
            return JogTo(ref jog);
        }

        int InterfaceAPIDevice.TargetSearch(float fEstDis)
        {
            return TargetSearch(fEstDis);
        }

        int InterfaceAPIDevice.AccSearch()
        {
            return AccSearch();
        }

        int InterfaceAPIDevice.GetModel(ref APIDEVICE_MODEL eModel)
        {
            return GetModel(ref eModel);
        }

        int InterfaceAPIDevice.getTrackerType(StringBuilder trackerTypeStr, ref TRACKER_TYPE type)
        {
            return getTrackerType(trackerTypeStr, ref type);
        }

        int InterfaceAPIDevice.VirtualLevel()
        {
            return VirtualLevel();
        }

        int InterfaceAPIDevice.AbortTask()
        {
            return AbortTask();
        }

        int InterfaceAPIDevice.BKSightOperation()
        {
            return BKSightOperation();
        }

        int InterfaceAPIDevice.BKSightChecking()
        {
            return BKSightChecking();
        }

        /// <summary>
        /// All three outputs are written into the caller's variables; the int return is the native
        /// status code.
        /// </summary>
        int InterfaceAPIDevice.getBKCheckingResult(ref D_VECTOR4 dv4, ref D_VECTOR2 dv2, ref bool chkPass)
        {
            return getBKCheckingResult(ref dv4, ref dv2, ref chkPass);
        }

        /// <summary>
        /// The caller's hDone variable is passed by ref, so a handle the native side writes lands
        /// directly in the caller's variable.
        /// </summary>
        int InterfaceAPIDevice.startSigmaMeasure(ulong avgTime, ref IntPtr hDone, int sigma)
        {
            return startSigmaMeasure(avgTime, ref hDone, sigma);
        }

        /// <summary>
        /// Completion and validity come back as flags alongside the vector and the average, max and
        /// rms statistics, so callers check bDone and bValid before trusting the values.
        /// </summary>
        int InterfaceAPIDevice.getSigmaMeasurement(ref D_VECTOR3 result, ref bool bDone, ref bool bValid, ref double average, ref double max, ref double rms)
        {
            return getSigmaMeasurement(ref result, ref bDone, ref bValid, ref average, ref max, ref rms);
        }

        int InterfaceAPIDevice.TrackerCommandTrigger()
        {
            return TrackerCommandTrigger();
        }

        int InterfaceAPIDevice.StartStreaming(IntPtr p) // Pointer to receive for streaming
        {
            // The pointer is handed to native code unchanged; allocating the memory behind it is
            // left to the caller.
            return StartStreaming(p);
        }

        int InterfaceAPIDevice.StopStreaming()
        {
            return StopStreaming();
        }

        /// <summary>
        /// Both frame values come back through ref arguments and feed applyVirtualLevel's two
        /// parameters.
        /// </summary>
        int InterfaceAPIDevice.getVirtualLevelFrame(ref double xx, ref double yy)
        {
            return getVirtualLevelFrame(ref xx, ref yy);
        }

        int InterfaceAPIDevice.applyVirtualLevel(double xx, double yy)
        {
            return applyVirtualLevel(xx, yy);
        }

        int InterfaceAPIDevice.getActiveProbeStylus(ref F_VECTOR4 tipoffset, ref float diameter, IntPtr id, ref bool isVertical, ref uint tipPos)
        {
            return getActiveProbeStylus(ref tipoffset, ref diameter, id, ref isVertical, ref tipPos);
        }

        int InterfaceAPIDevice.startDynaDisMeasure(float fDis, bool bWarning)
        {
            return startDynaDisMeasure(fDis, bWarning);
        }

        /// <summary>
        /// Unlike most members this returns the native bool result instead of an int status code.
        /// </summary>
        bool InterfaceAPIDevice.getMeasurement(ref D_VECTOR4 dv4)
        {
            return getMeasurement(ref dv4);
        }

        int InterfaceAPIDevice.startRateFilterMeasure(int iPeriod, bool bWarning)
        {
            return startRateFilterMeasure(iPeriod, bWarning);
        }

        bool InterfaceAPIDevice.getRateFilterMeasurement(ref D_VECTOR4 dv4)
        {
            return getRateFilterMeasurement(ref dv4);
        }

        /// <summary>
        /// This is the stop call for the dynamic-distance and rate-filter measurements started
        /// above.
        /// </summary>
        int InterfaceAPIDevice.stopMeasure()
        {
            return stopMeasure();
        }

        /// <summary>
        /// bUseSensorReading and dwUpdateRate are forwarded unchanged alongside the pressure,
        /// temperature and humidity values.
        /// </summary>
        int InterfaceAPIDevice.setEnvironment(float fAirPressure, float fAirTemperature, float fHumidity, bool bUseSensorReading, uint dwUpdateRate)
        {
            return setEnvironment(fAirPressure, fAirTemperature, fHumidity, bUseSensorReading, dwUpdateRate);
        }

        /// <summary>
        /// Lets callers show messages for codes from every other wrapper, since only ConnectFunc
        /// and HomeFunc display errors themselves.
        /// </summary>
        void InterfaceAPIDevice.DisplayAPIErrorMessage(int errorCode)
        {
            DisplayAPIErrorMessage(errorCode);
        }
        #endregion
    };
}
