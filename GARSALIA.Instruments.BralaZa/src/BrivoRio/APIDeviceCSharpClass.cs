/*
 * Adapts a native tracker library to the InterfaceAPIDevice contract through platform invoke. Each
 * private static extern declares one export of the interop DLL, and the explicit interface members
 * pass their arguments straight to the extern of the same name and return its result. ConnectFunc
 * and HomeFunc add extra handling: they report non-zero codes through the native error display and
 * turn exceptions into a logged -1. In the other wrappers, exceptions from the marshaller or the
 * loader reach the caller unchanged. Apart from the static logger, the class holds no state, so
 * any connection or task state lives inside the native library.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace BrivoRio
{
    /// <summary>
    /// Every interface member is implemented explicitly, so callers must hold the object as
    /// InterfaceAPIDevice to reach them. A plain APIDeviceCSharpClass reference exposes none of
    /// them.
    /// </summary>
    public class APIDeviceCSharpClass : InterfaceAPIDevice

    {
        /// <summary>
        /// The logger is static and readonly, so all instances share the single "BrivoRioClass"
        /// logger, which is created when the type is first used. Only ConnectFunc and HomeFunc
        /// write to it.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("BrivoRioClass");


        /// <summary>
        /// The delegate is marshalled as a raw unmanaged function pointer. The pointer stays valid
        /// only while the delegate object is reachable, so the caller must keep its own reference
        /// for as long as the native side may call back. Cdecl means the caller cleans the stack,
        /// which has to match how the export was built.
        /// </summary>
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Connect([MarshalAs(UnmanagedType.FunctionPtr)] MyCallBackDelegate del);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Home(int x);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int JogBy(ref TARGET_JOG gg);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Disconnect();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetRTData(ref REALTIME_INFO rtInfo);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int JogTo(ref TARGET_EXTENDED tarEx);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int TargetSearch(float fEstDis);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int AccSearch();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int VirtualLevel();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int AbortTask();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int BKSightOperation();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int BKSightChecking();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getBKCheckingResult(ref D_VECTOR4 dv4, ref D_VECTOR2 dv2, ref bool chkPass);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int startSigmaMeasure(System.UInt64 avgTime, ref IntPtr hDone, int sigma, bool bWarning);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getSigmaMeasurement(ref D_VECTOR3 result, ref bool bDone, ref bool bValid, ref double average, ref double max, ref double rms);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int TrackerCommandTrigger();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getVirtualLevelFrame(ref double xx, ref double yy);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int applyVirtualLevel(double xx, double yy);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int PassPath(IntPtr p);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll")]
        private static extern int PassIP(byte zero, byte one, byte two, byte three);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IsConnected();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int PointTo(ref TARGET_Cartesian tg);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int RemoteHome(ref RESET_CARTESIAN resetCart);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int isADMAvailable(ref bool bAvailable);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int isIFMAvailable(ref bool bAvailable);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int isLevelSensorAvailable(ref bool bAvailable);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int isHumiditySensorAvailable(ref bool bAvailable);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getCurrentTask();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int setEnvironment(float fAirPressure, float fAirTemperature, float fHumidity, bool bUseSensorReading, UInt32 dwUpdateRate);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getModel(ref APIDEVICE_MODEL nMod);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SwitchToIdle();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SwitchToPosition();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SwitchToTrack();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int IndexSearch();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int PowerDisable();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int PowerEnable();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int EnableCameraMode(bool bFlag);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int stopMeasure();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int startDynaDisMeasure(float fDis, bool bWarning);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int startDynaTempMeasure(int iPeriod, bool bWarning);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int startRateFilterMeasure(int iPeriod, bool bWarning);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool getRateFilterMeasurement(ref D_VECTOR4 dv4);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool getMeasurement(ref D_VECTOR4 dv4);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getDataCaptureMode(ref TCK_CAPTUREMODE mode);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void DisplayAPIErrorMessage(int errorCode);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool getAPIErrorMessage(StringBuilder x, int errorCode);

        /// <summary>
        /// The GDATCAP_TYPE[] array is marshalled as a pointer to its first element. Blittable
        /// element types are pinned so native writes land in the array, while non-blittable ones
        /// are copied in only. The ref IntPtr receives a handle from the native side.
        /// </summary>
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int TrackerCapturingOperation(TCK_CAPTUREMODE CaptureMode, GDATCAP_TYPE[] pBuffer, TCKDATAMASK mask, float fParam1, float fParam2, UInt64 uParam1, UInt64 uParam2, int WaitingDelay, ref IntPtr handle);
        /// <summary>
        /// FIFO_INFO is filled through a pointer to the caller's struct.
        /// </summary>
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int TrackerFIFOinformation(ref FIFO_INFO FF_Info);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool StartScan();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool ScanReady();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool StopScan();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IsIprobe3();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool isScanning();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool isBeamLockedonIP(ref REALTIME_INFO rt);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool isBeamLockedonAcc(ref REALTIME_INFO rt);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ISScan(bool bWarning);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int IPScan(bool bWarning);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int AccScan();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int IPMeasure(bool bWarning);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int AccMeasure();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int IPInspect();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int AccInspect();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int TriggerProbe();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getSTSRotationMatrix(double[] x);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getRotationMatrix(double[] x);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getTransformMatrix(double[] x, APIDEVICE_MODEL y, bool bScannerVector);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getTipPos(ref D_VECTOR3 v3, ref D_VECTOR3 dev, double[] pMatrix, ref bool b);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getAveragedTipPos(ref D_VECTOR3 v3, ref D_VECTOR3 dev, double[] pMatrix, ref bool b);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getTipVectorFrame(ref D_VECTOR3 v3, ref D_VECTOR3 dev, double[] pMatrix, ref bool b);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getAveragedTipVectorFrame(ref D_VECTOR3 v3, ref D_VECTOR3 dev, double[] pMatrix, ref bool b);
        /// <summary>
        /// Takes only the matrix array, which the native side reads or fills in place.
        /// </summary>
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getTipVectorFrameRT(double[] pMatrix);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getTipVector(ref D_VECTOR3 vector);
        /// <summary>
        /// Returns a UInt32 value directly instead of a status code.
        /// </summary>
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 getScanLineDensity();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void setScanLineDensity(UInt32 nFilterNo);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int setProbingDynamicDistance(double fDistance);
        /// <summary>
        /// The REALTIME_INFO struct and the three button-status structs are all passed by address
        /// in the order shown, so the native side can read or write each one.
        /// </summary>
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getIPButtonStatus(ref REALTIME_INFO rt, ref API_IP_BUTTON_STATUS bs1, 
            ref API_IP_BUTTON_STATUS bs2, ref API_IP_BUTTON_STATUS bs3);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getTrackerIP(ref byte pbIPAddress);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int getFirmwareVersion(StringBuilder x);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int getLicenseOwner(StringBuilder x);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int getDIVersion(StringBuilder x);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getTrackerID(ref int x);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getAccID(ref int x);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int getTrackerType(StringBuilder trackerTypeStr, ref TRACKER_TYPE type);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int getAccType(StringBuilder x);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int getDIReleaseDate(StringBuilder pReleaseDate);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int getDeviceString(StringBuilder pDevString);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getAccSerialNumber(ref int sn);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int displayAttitudes();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int openCameraDlg(UInt32 nCamerID);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int openIPOffsetDlg();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int openAccOffsetDlg();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int getActiveProbeStylus(ref F_VECTOR4 tipoffset, ref float diameter, StringBuilder id, ref bool isVertical, ref UInt32 tipPos);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int openIVisionDlg();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getIVisionMode(ref INNOVO_CAMERA_MODE mode);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int setSMRADMOffset(float offset);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getSMRADMOffset(ref float offset);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int startTTL();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int stopTTL();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool isTTLMode();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getVirtualScanLinePoints(IntPtr p);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getSystemUptime(ref int uptime);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int setLEDState(UInt32 ls);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int setModel(APIDEVICE_MODEL nMod);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IsTaskSuccessful(ref int nRetCode, ref bool b);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getTaskStatus(ref int nCur, ref int nTotal);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getVirtualLevelOffset(ref double virtualLvlOffset);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ADMReset();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getADMAutosetStatus(ref bool bAutosetOn);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getHomePosition(ref POLAR_REF x, int n);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ADMAutoSet(bool bFlag);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetDIDllDirectory(IntPtr pszDLLPath);
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void Destroy();
        [DllImport("GARSALIA.Instruments.OT2InteropDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int autoDetect([MarshalAs(UnmanagedType.FunctionPtr)] MyCallBackDelegate2 del);

        /// <summary>
        /// Inside an explicit interface member the simple name PassPath does not bind to the
        /// interface member itself, so this call reaches the static extern and is not recursive.
        /// The same holds for every wrapper below.
        /// </summary>
        int InterfaceAPIDevice.PassPath(IntPtr p)
        {
            return PassPath(p);
        }
        /// <summary>
        /// The four bytes are passed through unchanged, and the native status code is returned as
        /// is.
        /// </summary>
        int InterfaceAPIDevice.PassIP(byte zero, byte one, byte two, byte three)
        {
            return PassIP(zero, one, two, three);
        }
        /// <summary>
        /// Connects through the native export, registers the callback and returns its status. On
        /// success this adds a fixed delay; on failure it shows the native error message.
        /// </summary>
        int InterfaceAPIDevice.ConnectFunc(MyCallBackDelegate del)
        {
            logger.Info("ConnectFunc...");
            try { 
            // If the DLL or the export cannot be loaded, the runtime throws here
            // (DllNotFoundException or EntryPointNotFoundException), and control moves to the
            // catch block.
            int value = Connect(del);
            // Zero is the success code here; any other value is treated as a native error number.
            if (value != 0)
            {
                // The error code is handed back to the native library to display. The same
                // non-zero value is still returned to the caller afterwards.
                DisplayAPIErrorMessage(value);
            }
            else
            {
                // Blocks the calling thread for 1500 ms after a successful connect, so callers
                // wait at least 1.5 s for a 0 result. On a UI thread, the window stops responding
                // for that time.
                System.Threading.Thread.Sleep(1500);
            }
            // Returns the native code: 0 after the delay, or the error number that was just
            // displayed.
            return value;
            }catch(Exception e)
            {
                // Only the exception message is logged, at Debug level. The stack trace and
                // exception type are not recorded, and the exception does not reach the caller.
                logger.Debug("Exception: " + e.Message);
            }
            // This is reached only after an exception, so -1 marks a managed failure rather than a
            // code from the native call.
            return -1;
        }
        /// <summary>
        /// Follows the same pattern as ConnectFunc without the delay: non-zero codes are displayed
        /// and returned, and exceptions become -1 after a Debug log entry.
        /// </summary>
        int InterfaceAPIDevice.HomeFunc(int x)
        {
            try { 
            // The int argument is passed unchanged to the native Home export.
            int value = Home(x);
            if (value != 0)
            {
                // The native call returned a non-zero error, so its message is shown before the
                // same code is returned.
                DisplayAPIErrorMessage(value);
            }
            return value;
            }catch(Exception e)
            {
                // The exception is swallowed here, so the caller sees only the -1 below.
                logger.Debug("Exception: " + e.Message);
            }
            // Returned only when Home threw. A normal non-zero native error is returned by the
            // line inside the try instead.
            return -1;
        }
        /// <summary>
        /// Unlike ConnectFunc, this does not display errors or catch exceptions; the raw native
        /// status is returned.
        /// </summary>
        int InterfaceAPIDevice.Disconnect()
        {
            return Disconnect();
        }

        /// <summary>
        /// Because jog is a ref parameter, any fields the native side writes are copied into the
        /// caller's TARGET_JOG.
        /// </summary>
        int InterfaceAPIDevice.JogBy(ref TARGET_JOG jog)
        {
            return JogBy(ref jog);
        }

        /// <summary>
        /// The caller's REALTIME_INFO is updated in place with whatever the native call writes.
        /// </summary>
        int InterfaceAPIDevice.GetRTData(ref REALTIME_INFO rtInfo)
        {
            return GetRTData(ref rtInfo);
        }

        /// <summary>
        /// Passes TARGET_EXTENDED by reference, so the struct layout rules from the import apply.
        /// </summary>
        int InterfaceAPIDevice.JogTo(ref TARGET_EXTENDED jog)
        {
            return JogTo(ref jog);
        }
        /// <summary>
        /// The float estimate is forwarded unchanged, and no range check is made here.
        /// </summary>
        int InterfaceAPIDevice.TargetSearch(float fEstDis)
        {
            return TargetSearch(fEstDis);
        }
        int InterfaceAPIDevice.AccSearch()
        {
            return AccSearch();
        }
        int InterfaceAPIDevice.VirtualLevel()
        {
            return VirtualLevel();
        }
        /// <summary>
        /// Returns the native status code. This wrapper adds no error display or exception
        /// handling.
        /// </summary>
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
        /// All three outputs are written into the caller's variables through their ref parameters.
        /// </summary>
        int InterfaceAPIDevice.getBKCheckingResult(ref D_VECTOR4 dv4, ref D_VECTOR2 dv2, ref bool chkPass)
        {
            return getBKCheckingResult(ref dv4, ref dv2, ref chkPass);
        }
        /// <summary>
        /// hDone is a ref IntPtr, so the handle the native side writes becomes visible in the
        /// caller's variable.
        /// </summary>
        int InterfaceAPIDevice.startSigmaMeasure(System.UInt64 avgTime, ref IntPtr hDone, int sigma, bool bWarning)
        {
            return startSigmaMeasure(avgTime, ref hDone, sigma, bWarning);
        }
        /// <summary>
        /// Forwards six by-reference outputs. The caller reads bDone and bValid from its own
        /// variables after the call.
        /// </summary>
        int InterfaceAPIDevice.getSigmaMeasurement(ref D_VECTOR3 result, ref bool bDone, ref bool bValid, ref double average, ref double max, ref double rms)
        {
            return getSigmaMeasurement(ref result, ref bDone, ref bValid, ref average, ref max, ref rms);
        }
        int InterfaceAPIDevice.TrackerCommandTrigger()
        {
            return TrackerCommandTrigger();
        }
        /// <summary>
        /// xx and yy are updated in place through their ref parameters.
        /// </summary>
        int InterfaceAPIDevice.getVirtualLevelFrame(ref double xx, ref double yy)
        {
            return getVirtualLevelFrame(ref xx, ref yy);
        }
        /// <summary>
        /// Both doubles are passed by value, so this call cannot change the caller's copies.
        /// </summary>
        int InterfaceAPIDevice.applyVirtualLevel(double xx, double yy)
        {
            return applyVirtualLevel(xx, yy);
        }
        /// <summary>
        /// Any non-zero native BOOL result becomes true. Load failures throw to the caller, because
        /// there is no try block here.
        /// </summary>
        bool InterfaceAPIDevice.IsConnected()
        {
            return IsConnected();
        }
        int InterfaceAPIDevice.PointTo(ref TARGET_Cartesian tg)
        {
            return PointTo(ref tg);
        }
        int InterfaceAPIDevice.RemoteHome(ref RESET_CARTESIAN resetCart)
        {
            return RemoteHome(ref resetCart);
        }
        int InterfaceAPIDevice.isADMAvailable(ref bool bAvailable)
        {
            return isADMAvailable(ref bAvailable);
        }
        int InterfaceAPIDevice.isIFMAvailable(ref bool bAvailable)
        {
            return isIFMAvailable(ref bAvailable);
        }
        int InterfaceAPIDevice.isLevelSensorAvailable(ref bool bAvailable)
        {
            return isLevelSensorAvailable(ref bAvailable);
        }
        int InterfaceAPIDevice.isHumiditySensorAvailable(ref bool bAvailable)
        {
            return isHumiditySensorAvailable(ref bAvailable);
        }
        int InterfaceAPIDevice.getCurrentTask()
        {
            return getCurrentTask();
        }
        /// <summary>
        /// All five values are passed by value as given. The floats are 4 bytes each and
        /// dwUpdateRate is an unsigned 32-bit value.
        /// </summary>
        int InterfaceAPIDevice.setEnvironment(float fAirPressure, float fAirTemperature, float fHumidity, bool bUseSensorReading, UInt32 dwUpdateRate)
        {

            return setEnvironment(fAirPressure, fAirTemperature, fHumidity, bUseSensorReading, dwUpdateRate);
        }
        /// <summary>
        /// The enum is written back into the caller's variable through the ref parameter.
        /// </summary>
        int InterfaceAPIDevice.getModel(ref APIDEVICE_MODEL nMod)
        {
            return getModel(ref nMod);
        }
        int InterfaceAPIDevice.SwitchToIdle()
        {
            return SwitchToIdle();
        }
        int InterfaceAPIDevice.SwitchToPosition()
        {
            return SwitchToPosition();
        }
        int InterfaceAPIDevice.SwitchToTrack()
        {
            return SwitchToTrack();
        }
        int InterfaceAPIDevice.IndexSearch()
        {
            return IndexSearch();
        }
        int InterfaceAPIDevice.PowerDisable()
        {
            return PowerDisable();
        }
        int InterfaceAPIDevice.PowerEnable()
        {
            return PowerEnable();
        }
        int InterfaceAPIDevice.EnableCameraMode(bool bFlag)
        {
            return EnableCameraMode(bFlag);
        }
        int InterfaceAPIDevice.stopMeasure()
        {
            return stopMeasure();
        }
        int InterfaceAPIDevice.startDynaDisMeasure(float fDis, bool bWarning)
        {
            return startDynaDisMeasure(fDis, bWarning);
        }
        int InterfaceAPIDevice.startDynaTempMeasure(int iPeriod, bool bWarning)
        {
            return startDynaTempMeasure(iPeriod, bWarning);
        }
        int InterfaceAPIDevice.startRateFilterMeasure(int iPeriod, bool bWarning)
        {
            return startRateFilterMeasure(iPeriod, bWarning);
        }
        /// <summary>
        /// Returns the native bool directly; there is no int status from this call to check.
        /// </summary>
        bool InterfaceAPIDevice.getRateFilterMeasurement(ref D_VECTOR4 dv4)
        {
            return getRateFilterMeasurement(ref dv4);
        }
        bool InterfaceAPIDevice.getMeasurement(ref D_VECTOR4 dv4)
        {
            return getMeasurement(ref dv4);
        }
        /// <summary>
        /// The capture mode is written into the caller's TCK_CAPTUREMODE variable.
        /// </summary>
        int InterfaceAPIDevice.getDataCaptureMode(ref TCK_CAPTUREMODE mode)
        {
            return getDataCaptureMode(ref mode);
        }

        /// <summary>
        /// pBuffer is forwarded as the same array reference, so whether native writes reach it
        /// depends on the element type's blittability. handle is written back through ref.
        /// </summary>
        int InterfaceAPIDevice.TrackerCapturingOperation(TCK_CAPTUREMODE CaptureMode, GDATCAP_TYPE[] pBuffer, TCKDATAMASK mask, float fParam1, float fParam2, UInt64 uParam1, UInt64 uParam2, int WaitingDelay, ref IntPtr handle)
        {
            return TrackerCapturingOperation(CaptureMode, pBuffer, mask, fParam1, fParam2, uParam1, uParam2, WaitingDelay, ref handle);
        }
        int InterfaceAPIDevice.TrackerFIFOinformation(ref FIFO_INFO FF_Info)
        {
            return TrackerFIFOinformation(ref FF_Info);
        }
        /// <summary>
        /// StartScan, ScanReady and StopScan each return the native bool rather than an int status
        /// code.
        /// </summary>
        bool InterfaceAPIDevice.StartScan()
        {
            return StartScan();
        }
        bool InterfaceAPIDevice.ScanReady()
        {
            return ScanReady();
        }
        bool InterfaceAPIDevice.StopScan()
        {
            return StopScan();
        }
        bool InterfaceAPIDevice.IsIprobe3()
        {
            return IsIprobe3();
        }
        bool InterfaceAPIDevice.isScanning()
        {
            return isScanning();
        }
        /// <summary>
        /// The REALTIME_INFO is passed by reference, so any changes the native side makes are
        /// visible to the caller alongside the bool result.
        /// </summary>
        bool InterfaceAPIDevice.isBeamLockedonIP(ref REALTIME_INFO rt)
        {
            return isBeamLockedonIP(ref rt);
        }
        bool InterfaceAPIDevice.isBeamLockedonAcc(ref REALTIME_INFO rt)
        {
            return isBeamLockedonAcc(ref rt);
        }
        int InterfaceAPIDevice.ISScan(bool bWarning)
        {
            return ISScan(bWarning);
        }
        int InterfaceAPIDevice.IPScan(bool bWarning)
        {
            return IPScan(bWarning);
        }
        int InterfaceAPIDevice.AccScan()
        {
            return AccScan();
        }
        int InterfaceAPIDevice.IPMeasure(bool bWarning)
        {
            return IPMeasure(bWarning);
        }
        int InterfaceAPIDevice.AccMeasure()
        {
            return AccMeasure();
        }
        int InterfaceAPIDevice.IPInspect()
        {
            return IPInspect();
        }
        int InterfaceAPIDevice.AccInspect()
        {
            return AccInspect();
        }
        int InterfaceAPIDevice.TriggerProbe()
        {
            return TriggerProbe();
        }
        /// <summary>
        /// The array is forwarded as is and pinned for the call. Its length is not checked here, so
        /// the caller must allocate as many elements as the native side writes.
        /// </summary>
        int InterfaceAPIDevice.getSTSRotationMatrix(double[] x)
        {
            return getSTSRotationMatrix(x);
        }
        int InterfaceAPIDevice.getRotationMatrix(double[] x)
        {
            return getRotationMatrix(x);
        }
        /// <summary>
        /// Takes the model enum and a flag together with the output array; all three go to the
        /// native export unchanged.
        /// </summary>
        int InterfaceAPIDevice.getTransformMatrix(double[] x, APIDEVICE_MODEL y, bool bScannerVector)
        {
            return getTransformMatrix(x, y, bScannerVector);
        }
        /// <summary>
        /// v3, dev and b come back through ref parameters, while pMatrix is pinned and passed as a
        /// pointer.
        /// </summary>
        int InterfaceAPIDevice.getTipPos(ref D_VECTOR3 v3, ref D_VECTOR3 dev, double[] pMatrix, ref bool b)
        {
            return getTipPos(ref v3, ref dev, pMatrix, ref b);
        }
        /// <summary>
        /// Takes the same argument shape as getTipPos and forwards to the averaged export.
        /// </summary>
        int InterfaceAPIDevice.getAveragedTipPos(ref D_VECTOR3 v3, ref D_VECTOR3 dev, double[] pMatrix, ref bool b)
        {
            return getAveragedTipPos(ref v3, ref dev, pMatrix, ref b);
        }
        int InterfaceAPIDevice.getTipVectorFrame(ref D_VECTOR3 v3, ref D_VECTOR3 dev, double[] pMatrix, ref bool b)
        {
            return getTipVectorFrame(ref v3, ref dev, pMatrix, ref b);
        }
        int InterfaceAPIDevice.getAveragedTipVectorFrame(ref D_VECTOR3 v3, ref D_VECTOR3 dev, double[] pMatrix, ref bool b)
        {
            return getAveragedTipVectorFrame(ref v3, ref dev, pMatrix, ref b);
        }
        /// <summary>
        /// Takes only the matrix array, pinned for the duration of the call.
        /// </summary>
        int InterfaceAPIDevice.getTipVectorFrameRT(double[] pMatrix)
        {
            return getTipVectorFrameRT(pMatrix);
        }
        int InterfaceAPIDevice.getTipVector(ref D_VECTOR3 vector)
        {
            return getTipVector(ref vector);
        }
        /// <summary>
        /// The UInt32 is returned directly from the native export.
        /// </summary>
        UInt32 InterfaceAPIDevice.getScanLineDensity()
        {
            return getScanLineDensity();
        }
        void InterfaceAPIDevice.setScanLineDensity(UInt32 nFilterNo)
        {

        }
        /// <summary>
        /// The double is passed by value and the native status is returned.
        /// </summary>
        int InterfaceAPIDevice.setProbingDynamicDistance(double fDistance)
        {
            return setProbingDynamicDistance(fDistance);
        }
        /// <summary>
        /// Forwards the REALTIME_INFO and three API_IP_BUTTON_STATUS structs by reference, in the
        /// same order as the import.
        /// </summary>
        int InterfaceAPIDevice.getIPButtonStatus(ref REALTIME_INFO rt, ref API_IP_BUTTON_STATUS bs1,
            ref API_IP_BUTTON_STATUS bs2, ref API_IP_BUTTON_STATUS bs3)
        {
            return getIPButtonStatus(ref rt, ref bs1, ref bs2, ref bs3);
        }
        /// <summary>
        /// The byte is passed by reference, so the native side works on the caller's storage
        /// directly.
        /// </summary>
        int InterfaceAPIDevice.getTrackerIP(ref byte pbIPAddress)
        {
            return getTrackerIP(ref pbIPAddress);
        }
        /// <summary>
        /// Text is written into the caller's StringBuilder, up to its Capacity. The string getters
        /// that follow behave the same way.
        /// </summary>
        int InterfaceAPIDevice.getFirmwareVersion(StringBuilder x)
        {
            return getFirmwareVersion(x);
        }
        int InterfaceAPIDevice.getLicenseOwner(StringBuilder x)
        {
            return getLicenseOwner(x);
        }
        int InterfaceAPIDevice.getDIVersion(StringBuilder x)
        {
            return getDIVersion(x);
        }
        /// <summary>
        /// The int result is written into the caller's variable through ref.
        /// </summary>
        int InterfaceAPIDevice.getTrackerID(ref int x)
        {
            return getTrackerID(ref x);
        }
        int InterfaceAPIDevice.getAccID(ref int x)
        {
            return getAccID(ref x);
        }
        /// <summary>
        /// The text description goes into the buffer and the enum into the ref parameter, both in
        /// one call.
        /// </summary>
        int InterfaceAPIDevice.getTrackerType(StringBuilder trackerTypeStr, ref TRACKER_TYPE type)
        {
            return getTrackerType(trackerTypeStr, ref type);
        }
        int InterfaceAPIDevice.getAccType(StringBuilder x)
        {
            return getAccType(x);
        }
        int InterfaceAPIDevice.getDIReleaseDate(StringBuilder pReleaseDate)
        {
            return getDIReleaseDate(pReleaseDate);
        }
        int InterfaceAPIDevice.getDeviceString(StringBuilder pDevString)
        {
            return getDeviceString(pDevString);
        }
        int InterfaceAPIDevice.getAccSerialNumber(ref int sn)
        {
            return getAccSerialNumber(ref sn);
        }
        /// <summary>
        /// Fills x with the text for errorCode and returns the native bool. x must have enough
        /// Capacity for the message.
        /// </summary>
        bool InterfaceAPIDevice.getAPIErrorMessage(StringBuilder x, int errorCode)
        {
            return getAPIErrorMessage(x, errorCode);
        }
        /// <summary>
        /// Hands the code to the native library to show. This is the same native routine
        /// ConnectFunc and HomeFunc call on failure.
        /// </summary>
        void InterfaceAPIDevice.DisplayAPIErrorMessage(int errorCode)
        {
            DisplayAPIErrorMessage(errorCode);
        }
        int InterfaceAPIDevice.displayAttitudes()
        {
            return displayAttitudes();
        }
        /// <summary>
        /// The camera id is passed as an unsigned 32-bit value.
        /// </summary>
        int InterfaceAPIDevice.openCameraDlg(UInt32 nCamerID)
        {
            return openCameraDlg(nCamerID);
        }
        int InterfaceAPIDevice.openIPOffsetDlg()
        {
            return openIPOffsetDlg();
        }
        int InterfaceAPIDevice.openAccOffsetDlg()
        {
            return openAccOffsetDlg();
        }
        /// <summary>
        /// Four outputs come back through ref parameters and the id comes back in the
        /// StringBuilder.
        /// </summary>
        int InterfaceAPIDevice.getActiveProbeStylus(ref F_VECTOR4 tipoffset, ref float diameter, StringBuilder id, ref bool isVertical, ref UInt32 tipPos)
        {
            return getActiveProbeStylus(ref tipoffset, ref diameter, id, ref isVertical, ref tipPos);
        }
        int InterfaceAPIDevice.openIVisionDlg()
        {
            return openIVisionDlg();
        }
        int InterfaceAPIDevice.getIVisionMode(ref INNOVO_CAMERA_MODE mode)
        {
            return getIVisionMode(ref mode);
        }
        /// <summary>
        /// setSMRADMOffset takes the float by value, while getSMRADMOffset below writes it back
        /// through ref.
        /// </summary>
        int InterfaceAPIDevice.setSMRADMOffset(float offset)
        {
            return setSMRADMOffset(offset);
        }
        int InterfaceAPIDevice.getSMRADMOffset(ref float offset)
        {
            return getSMRADMOffset(ref offset);
        }
        int InterfaceAPIDevice.startTTL()
        {
            return startTTL();
        }
        int InterfaceAPIDevice.stopTTL()
        {
            return stopTTL();
        }
        /// <summary>
        /// Returns the native bool directly.
        /// </summary>
        bool InterfaceAPIDevice.isTTLMode()
        {
            return isTTLMode();
        }
        /// <summary>
        /// The IntPtr points to caller-owned memory, and the native side reads or writes through
        /// it.
        /// </summary>
        int InterfaceAPIDevice.getVirtualScanLinePoints(IntPtr p)
        {
            return getVirtualScanLinePoints(p);
        }
        int InterfaceAPIDevice.getSystemUptime(ref int uptime)
        {
            return getSystemUptime(ref uptime);
        }
        /// <summary>
        /// The LED state is passed as a raw UInt32.
        /// </summary>
        int InterfaceAPIDevice.setLEDState(UInt32 ls)
        {
            return setLEDState(ls);
        }
        int InterfaceAPIDevice.setModel(APIDEVICE_MODEL nMod)
        {
            return setModel(nMod);
        }
        /// <summary>
        /// Both nRetCode and b are written back through ref, separately from the bool return value.
        /// </summary>
        bool InterfaceAPIDevice.IsTaskSuccessful(ref int nRetCode, ref bool b)
        {
            return IsTaskSuccessful(ref nRetCode, ref b);
        }
        /// <summary>
        /// nCur and nTotal are written into the caller's variables through ref.
        /// </summary>
        int InterfaceAPIDevice.getTaskStatus(ref int nCur, ref int nTotal)
        {
            return getTaskStatus(ref nCur, ref nTotal);
        }
        int InterfaceAPIDevice.getVirtualLevelOffset(ref double virtualLvlOffset)
        {
            return getVirtualLevelOffset(ref virtualLvlOffset);
        }
        int InterfaceAPIDevice.ADMReset()
        {
            return ADMReset();
        }
        int InterfaceAPIDevice.getADMAutosetStatus(ref bool bAutosetOn)
        {
            return getADMAutosetStatus(ref bAutosetOn);
        }
        /// <summary>
        /// x is updated in place and n is passed by value.
        /// </summary>
        int InterfaceAPIDevice.getHomePosition(ref POLAR_REF x, int n)
        {
            return getHomePosition(ref x, n);
        }
        int InterfaceAPIDevice.ADMAutoSet(bool bFlag)
        {
            return ADMAutoSet(bFlag);
        }
        void InterfaceAPIDevice.SetDIDllDirectory(IntPtr pszDLLPath)
        {
        }
        void InterfaceAPIDevice.Destroy()
        {
        }
        /// <summary>
        /// Unlike ConnectFunc, this shows no error message, adds no delay and catches no
        /// exceptions, so the native code or any exception goes straight to the caller. The
        /// delegate must stay referenced while callbacks can arrive.
        /// </summary>
        int InterfaceAPIDevice.autoDetectFunc(MyCallBackDelegate2 del)
        {
            return autoDetect(del);
        }
    }
}
