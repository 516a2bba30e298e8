/*
 * Declares a device API contract: InterfaceAPIDevice lists the operations, and the structs, enums
 * and callback delegates that follow describe the data those operations exchange. Most members
 * return an int and hand results back through ref parameters, caller-allocated arrays or
 * StringBuilder buffers, so the caller must create the destination before the call. The structs
 * carry MarshalAs attributes for one-byte bools and fixed inline arrays, which take effect
 * whenever they are copied to or from native memory. Field order and enum numbering are therefore
 * part of the contract. No behaviour is implemented here; every effect of a call comes from the
 * implementing class.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace BrivoRio
{
    /// <summary>
    /// Only signatures live here, so the meaning of each int result, and which ref arguments get
    /// written, is decided by the implementing class. Because parameters are declared ref, an
    /// implementation is free to overwrite any of those caller variables.
    /// </summary>
    public interface InterfaceAPIDevice
    {
        // PUBLIC methods for externally accessing Tracker Interface

        int PassPath(IntPtr p);

        int PassIP(byte zero, byte one, byte two, byte three);

        /// <summary>
        /// The delegate type is marked for marshalling as a Cdecl function pointer. If it reaches
        /// native code, the caller must keep the delegate instance referenced, or the garbage
        /// collector may reclaim it while native code can still call it. The same applies to
        /// autoDetectFunc.
        /// </summary>
        int ConnectFunc(MyCallBackDelegate del);

        int HomeFunc(int x);

        int Disconnect();

        /// <summary>
        /// The struct is passed by ref rather than by value, so an implementation can write fields
        /// back into the caller's copy. Callers should inspect the struct after the call instead of
        /// assuming it is unchanged.
        /// </summary>
        int JogBy(ref TARGET_JOG jog);

        int GetRTData(ref REALTIME_INFO rtInfo);

        int JogTo(ref TARGET_EXTENDED tarEx);

        int TargetSearch(float fEstDis);

        int AccSearch();

        int VirtualLevel();

        int AbortTask();

        int BKSightOperation();

        int BKSightChecking();

        int getBKCheckingResult(ref D_VECTOR4 dv4, ref D_VECTOR2 dv2, ref bool chkPass);

        /// <summary>
        /// The handle is passed by ref so the implementation can return one to the caller. bWarning
        /// defaults to false only when the call goes through this interface type; C# takes
        /// optional-parameter defaults from the declaration the call binds to, not from the
        /// implementing class.
        /// </summary>
        int startSigmaMeasure(UInt64 avgTime, ref IntPtr hDone, int sigma, bool bWarning = false);

        int getSigmaMeasurement(ref D_VECTOR3 result, ref bool bDone, ref bool bValid, ref double average, ref double max, ref double rms);

        int TrackerCommandTrigger();

        int getVirtualLevelFrame(ref double xx, ref double yy);

        int applyVirtualLevel(double xx, double yy);

        bool IsConnected();

        int PointTo(ref TARGET_Cartesian tg);

        int RemoteHome(ref RESET_CARTESIAN resetCart);

        int isADMAvailable(ref bool bAvailable);

        int isIFMAvailable(ref bool bAvailable);

        int isLevelSensorAvailable(ref bool bAvailable);

        int isHumiditySensorAvailable(ref bool bAvailable);

        int getCurrentTask();

        /// <summary>
        /// With bUseSensorReading given and dwUpdateRate omitted, a call through the interface
        /// passes 5000, whatever default the implementing class declares for that parameter. The
        /// same interface-default rule applies to every optional parameter below.
        /// </summary>
        int setEnvironment(float fAirPressure,
                             float fAirTemperature,
                             float fHumidity,
                             bool bUseSensorReading,
                             UInt32 dwUpdateRate = 5000);

        int getModel(ref APIDEVICE_MODEL nMod);

        int SwitchToIdle();

        int SwitchToPosition();

        int SwitchToTrack();

        int IndexSearch();

        int PowerDisable();

        int PowerEnable();

        int EnableCameraMode(bool bFlag);

        int stopMeasure();

        int startDynaDisMeasure(float fDis, bool bWarning = false);

        int startDynaTempMeasure(int iPeriod, bool bWarning = false);

        int startRateFilterMeasure(int iPeriod, bool bWarning = false);

        /// <summary>
        /// Unlike most members, this method and getMeasurement return bool rather than an int. The
        /// D_VECTOR4 result comes back through the ref argument.
        /// </summary>
        bool getRateFilterMeasurement(ref D_VECTOR4 dv4);

        bool getMeasurement(ref D_VECTOR4 dv4);

        int getDataCaptureMode(ref TCK_CAPTUREMODE mode);

        /// <summary>
        /// pBuffer is an array the caller creates, and its length is chosen by the caller, since
        /// the interface fixes none. The implementation can fill the elements in place because
        /// arrays are passed as references. The handle comes back through the ref IntPtr.
        /// </summary>
        int TrackerCapturingOperation(TCK_CAPTUREMODE CaptureMode, GDATCAP_TYPE[] pBuffer, TCKDATAMASK mask,
          float fParam1, float fParam2, ulong uParam1, ulong uParam2,
          int WaitingDelay, ref IntPtr handle);

        int TrackerFIFOinformation(ref FIFO_INFO FF_Info);

        bool StartScan();

        bool ScanReady();

        bool StopScan();

        bool IsIprobe3();

        bool isScanning();

        bool isBeamLockedonIP(ref REALTIME_INFO rt);

        bool isBeamLockedonAcc(ref REALTIME_INFO rt);

        int ISScan(bool bWarning = false);

        int IPScan(bool bWarning = false);

        int AccScan();

        int IPMeasure(bool bWarning = false);

        int AccMeasure();

        int IPInspect();

        int AccInspect();

        int TriggerProbe();

        /// <summary>
        /// Each of these double[] parameters is a caller-allocated array that the implementation
        /// writes into. The interface states no required length, so the size expected by the
        /// implementation must be known before calling.
        /// </summary>
        int getSTSRotationMatrix(double[] x);

        int getRotationMatrix(double[] x);

        /// <summary>
        /// bScannerVector defaults to true when the call is made through this interface.
        /// </summary>
        int getTransformMatrix(double[] x, APIDEVICE_MODEL y, bool bScannerVector = true);

        int getTipPos(ref D_VECTOR3 v3, ref D_VECTOR3 dev, double[] pMatrix, ref bool b);

        int getAveragedTipPos(ref D_VECTOR3 v3, ref D_VECTOR3 dev, double[] pMatrix, ref bool b);

        int getTipVectorFrame(ref D_VECTOR3 v3, ref D_VECTOR3 dev, double[] pMatrix, ref bool b);

        int getAveragedTipVectorFrame(ref D_VECTOR3 v3, ref D_VECTOR3 dev, double[] pMatrix, ref bool b);

        int getTipVectorFrameRT(double[] pMatrix);

        int getTipVector(ref D_VECTOR3 vector);

        UInt32 getScanLineDensity();

        void setScanLineDensity(UInt32 nFilterNo);

        int setProbingDynamicDistance(double fDistance = 0);

        int getIPButtonStatus(ref REALTIME_INFO rt,
                                 ref API_IP_BUTTON_STATUS bs1,
                              ref API_IP_BUTTON_STATUS bs2,
                              ref API_IP_BUTTON_STATUS bs3);

        int getTrackerIP(ref byte pbIPAddress);

        /// <summary>
        /// The StringBuilder is a caller-created buffer that the implementation can write text
        /// into. The interface sets no capacity, so any limit depends on the implementation.
        /// </summary>
        int getFirmwareVersion(System.Text.StringBuilder x);

        int getLicenseOwner(System.Text.StringBuilder x);

        int getDIVersion(System.Text.StringBuilder x);

        int getTrackerID(ref int x);

        int getAccID(ref int x);

        int getTrackerType(System.Text.StringBuilder trackerTypeStr, ref TRACKER_TYPE type);

        int getAccType(System.Text.StringBuilder x);

        int getDIReleaseDate(System.Text.StringBuilder pReleaseDate);

        int getDeviceString(System.Text.StringBuilder pDevString);

        int getAccSerialNumber(ref int sn);

        /// <summary>
        /// The errorCode parameter is an int, the same type most members here return. The message
        /// text lands in the caller's StringBuilder.
        /// </summary>
        bool getAPIErrorMessage(System.Text.StringBuilder x, int errorCode);

        void DisplayAPIErrorMessage(int errorCode);

        int displayAttitudes();

        int openCameraDlg(UInt32 nCamerID = 1);

        int openIPOffsetDlg();

        int openAccOffsetDlg();

        int getActiveProbeStylus(ref F_VECTOR4 tipoffset,
                             ref float diameter,
                             System.Text.StringBuilder id,
                             ref bool isVertical,
                             ref UInt32 tipPos);

        int openIVisionDlg();

        int getIVisionMode(ref INNOVO_CAMERA_MODE mode);

        int setSMRADMOffset(float offset);

        int getSMRADMOffset(ref float offset);

        int startTTL();

        int stopTTL();

        bool isTTLMode();

        int getVirtualScanLinePoints(IntPtr p);

        int getSystemUptime(ref Int32 uptime);

        int setLEDState(UInt32 ls);

        int setModel(APIDEVICE_MODEL nMod);

        /// <summary>
        /// Both arguments are passed by ref, so their values after the call come from the
        /// implementation, not from what the caller set.
        /// </summary>
        bool IsTaskSuccessful(ref int nRetCode, ref bool b);

        int getTaskStatus(ref int nCur, ref int nTotal);

        int getVirtualLevelOffset(ref double virtualLvlOffset);

        int ADMReset();

        int getADMAutosetStatus(ref bool bAutosetOn);

        int getHomePosition(ref POLAR_REF x, int n);

        int ADMAutoSet(bool bFlag);

        /// <summary>
        /// Like PassPath, this takes a raw pointer. The pointed-to memory must stay valid for as
        /// long as the implementation may use it.
        /// </summary>
        void SetDIDllDirectory(IntPtr pszDLLPath);

        void Destroy();

        int autoDetectFunc(MyCallBackDelegate2 del);
    }

    /// <summary>
    /// Each bool is marshalled as a single byte (U1) instead of the default four-byte Win32 BOOL.
    /// Removing the attribute would change the struct's size and shift every later field.
    /// </summary>
    public struct JOGNSEARCH
    {
        [MarshalAs(UnmanagedType.U1)] public bool JogMode;

        [MarshalAs(UnmanagedType.U1)] public bool InPosition;

        public float Azimuth;

        public float Elevation;

        public float EstDistance;

        [MarshalAs(UnmanagedType.U1)] public bool m_Lockon;
    };

    /// <summary>
    /// Field for field, this matches TCK_LATCHED_DATA except that photoSensor and anglePos use the
    /// D_ vector types rather than the F_ ones. The two structs are distinct types and cannot be
    /// assigned to each other.
    /// </summary>
    public struct LATCHED_DATA
    {
        [MarshalAs(UnmanagedType.U1)] public bool dataAvailable;

        public Int32 timeStamp;

        public D_VECTOR4 photoSensor;

        public D_VECTOR2 anglePos;

        public float laser;

        public byte SysStatus;
    };

    /// <summary>
    /// setLEDState takes a UInt32, not this enum, so a value must be cast. For example,
    /// (uint)LEDSTATE.RED_ON passes 2 and RED_BLINKING passes 3.
    /// </summary>
    public enum LEDSTATE
    {
        GREENLIGHT_ON = 0,
        GREENLIGHT_BLINKING,
        RED_ON,
        RED_BLINKING
    }

    /// <summary>
    /// The implicit numbering runs NOREADY 0, ON 1, OFF 2, BLINKING 3, ADMFLY 4. Inserting a member
    /// in the middle would renumber everything after it.
    /// </summary>
    public enum LEDSTATUS
    {
        NOREADY = 0,
        ON,
        OFF,
        BLINKING,
        ADMFLY
    }

    /// <summary>
    /// All three vector structs hold only Int32 fields with no padding, so LVECTOR2 is 8 bytes,
    /// LVECTOR4 is 16 and LVECTOR6 is 24.
    /// </summary>
    public struct LVECTOR2
    {
        public Int32 x, y;
    }

    public struct LVECTOR4
    {
        public Int32 x, y, z, w;
    }

    public struct LVECTOR6
    {
        public Int32 x, y, z, w, a, b;
    }

    public enum MAPTYPE
    {
        IO_MAPPED = 0,
        MEMORY_MAPPED
    }

    /// <summary>
    /// MyCallBackDelegate2 has the same signature as this type, but C# treats them as different
    /// delegate types. One cannot be passed where the other is expected without wrapping, which is
    /// why ConnectFunc and autoDetectFunc each need their own.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void MyCallBackDelegate(IntPtr p1,
                                               IntPtr p2);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void MyCallBackDelegate2(IntPtr p1,
                                                IntPtr p2);

    public struct NORMAL_VECTOR
    {
        public float I, J, K;
    }

    /// <summary>
    /// The values are not contiguous: OP_TIdle is implicitly 3, then the explicit values jump to 5,
    /// 7 and 9, leaving 4, 6 and 8 unnamed. A cast from an int such as 4 still yields an
    /// OPERATION_MODE, just one with no name.
    /// </summary>
    public enum OPERATION_MODE
    {
        OP_Idle = 0,

        OP_Position,

        OP_Track,

        OP_TIdle,

        OP_IndexSearch = 5,

        OP_SpiralSearch = 7,

        OP_CameraSearch = 9
    }

    /// <summary>
    /// The implicit values run OPTICAL_SWITCH_OFF 0 through OPTICAL_SWITCH_MONITOR 4.
    /// </summary>
    public enum OPTICAL_SWITCH_MODE
    {
        OPTICAL_SWITCH_OFF,
        OPTICAL_SWITCH_ON,
        OPTICAL_SWITCH_PAUSE,
        OPTICAL_SWITCH_FORCE,
        OPTICAL_SWITCH_MONITOR
    }

    public struct PIDBLK
    {
        /// <summary>
        /// Four floats in sequence make this 16 bytes. The servo parameter structs below embed it
        /// many times, so changing it would shift every later offset in those structs.
        /// </summary>
        public float Kp, Ki, Kd, Antiwindup;
    }

    public struct POLAR_REF
    {
        public float azimuth, elevation, distance;
    }

    /// <summary>
    /// This struct holds bool fields marked U1 and a ByValArray, so it is not blittable, and
    /// passing it by ref makes the marshaller copy it in both directions. The eight one-byte flags
    /// fill offsets 0 to 7, so the four-byte Operation_Mode lands on offset 8 without padding.
    /// </summary>
    public struct REALTIME_INFO
    {
        [MarshalAs(UnmanagedType.U1)]
        public bool Warm_Up_Time;

        [MarshalAs(UnmanagedType.U1)]
        public bool Laser_Path_Error;

        [MarshalAs(UnmanagedType.U1)]
        public bool Laser_Dist_Error;

        [MarshalAs(UnmanagedType.U1)]
        public bool External_Switch;

        [MarshalAs(UnmanagedType.U1)]
        public bool Filtering_Switch;

        [MarshalAs(UnmanagedType.U1)]
        public bool TrueIFM;

        [MarshalAs(UnmanagedType.U1)]
        public bool bWeather;

        [MarshalAs(UnmanagedType.U1)]
        public bool bFrontSight;

        public OPERATION_MODE Operation_Mode;

        public UInt32 Time_Stamp;

        public float Laser_Intensity,
            Laser_Distance,
            Laser_Distance_Filter,
            Current_Position_AZ,
            Current_Position_EL,

            Current_Position_AZ_Filter,
            Current_Position_EL_Filter,

            Air_Temperature,
            Air_Pressure,
            Air_Humidity,

            Current_Position_X,
            Current_Position_Y,
            Current_Position_Z,

            Current_Position_X_Filter,
            Current_Position_Y_Filter,
            Current_Position_Z_Filter,

            Target_Velocity,

            Photo_X,
            Photo_Y;

        /// <summary>
        /// The marshaller lays out exactly four floats (16 bytes) inline here, not a pointer. A
        /// freshly declared REALTIME_INFO has MatTemp null until the caller assigns an array or the
        /// marshaller fills one in.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public float[] MatTemp;

        public float fUncalibratedDistance;

        public float Level_X, Level_Y;

        [MarshalAs(UnmanagedType.U1)]
        public bool LevelX_OverLimit;

        [MarshalAs(UnmanagedType.U1)]
        public bool LevelY_OverLimit;

        public float ADM_Intensity,
            ADM_Temp1,
            ADM_Temp2,
            ADM_Tube_Intensity,
            ADM_Tube_Temp,
            ADM_Distance;

        public int admstate;

        [MarshalAs(UnmanagedType.U1)]
        public bool AdmIntensityLow,
            AdmNoReading,
            AdmHWFail,
            AdmReferenceWarning;

        [MarshalAs(UnmanagedType.U1)]
        public bool TGLevelX_OverLimit,
            TGLevelY_OverLimit;

        public short Status;

        public float TgTilt_X, TgTilt_Y;

        public float TgPos_AZ, TgPos_EL, NormalVec_I, NormalVec_J, NormalVec_K;

        public float dpitch, dyaw, droll, HzAngle, VtAngle;//5x4=20

        public float tgAirTemp;
        public D_VECTOR3 Probe_Attitude;
        public D_VECTOR4 PhotoReading;
        public D_VECTOR3 ProbeTip_Position;
        public F_VECTOR3 IP_RTTip;
        public F_VECTOR3 ResetPosition;
        public Int32 ProbeTS;
        public Int32 wCmd;
        public Int32 status_ind;
        public float fEncRoll, fEncYaw, fCentroidX, fCentroidY;

        public short sTriggerIP, sTriggerT3;

        [MarshalAs(UnmanagedType.U1)]
        public bool bProbeTrigger,
            b_ValidTip,
            bIsLaserLockonIP;

        public UInt16 usCamFrameCounter;

        public byte camStatus,
            auxStatus,
            pwrStatus,
            pciStatus,
            encStatus;

        [MarshalAs(UnmanagedType.U1)]
        public bool bOpticalRefSwitchOn;

        public float fOpticalRefRealTimeOffset,
            fOpticalRefRealTimeLength,
            fOpticalTempSensor1,
            fOpticalTempSensor2;

        public UInt32 ADM_Frequency;

        public float fOpticalRefTrendCoef0;
        public float fOpticalRefTrendCoef1;

        public UInt16 usBatteryStatus;
        public UInt16 usSignalStrength;

        public byte probeTip;
    };

    public struct REALTIME_INFO_INTERNAL
    {
        public UInt32 dwTimeStamp;

        public float fIntensityOrg,
            fIntensityRev,
            fDistanceOrg,
            fDistanceThm,
            fDistance2De,
            fDistanceLin,
            fDistanceABC,
            fTemperature1,
            fTemperature2,
            fTubeTemperature,
            fThermalRate,
            fABCOffset,
            fIFMDistance;

        public F_VECTOR4 BasePhoto;

        public F_VECTOR2 RawEncoder;
    }

    public struct REALTIME_RAWINFO
    {
        public F_VECTOR2 fv2_RawAngles,
            fv2_RawOffset;

        public F_VECTOR4 fv4_NCAngles;

        public ADM_RAWINFO adm_RawInfo;

        public F_PHOTO4 fv4_RawPhoto;

        public float fUCDistance;
    }

    public struct RESET_ANGULAR
    {
        public float Reset_Laser_Distance,
            Reset_Position_AZ,
            Reset_Position_EL;

        [MarshalAs(UnmanagedType.U1)]
        public bool TrueIFM;

        public Int32 nCoordinate;
    }

    /// <summary>
    /// RemoteHome receives this struct by ref. Only the field order and the one-byte TrueIFM flag
    /// define its native layout.
    /// </summary>
    public struct RESET_CARTESIAN
    {
        public float Reset_Position_X,
            Reset_Position_Y,
            Reset_Position_Z,
            Reset_Position_AZ,   // Only for ADM
            Reset_Position_EL;   // Only for ADM

        [MarshalAs(UnmanagedType.U1)]
        public bool TrueIFM;

        public Int32 nCoordinate;
    }

    public enum SIMEVENT
    {
        NULL_TRIGGER = 0,

        SOFT_TRIGGER,

        INTERNAL_TIMER_TRIGGER
        ,

        SYNCBUS_TRIGGER
    }

    public enum SIMTASKSTATE
    {
        IDLE_STATE = 0,

        ACTIVE,

        PAUSED,

        COMPLETE,

        DELETED
    }

    /// <summary>
    /// Under default packing, siSize plus seven floats occupy 32 bytes, srDistanceError sits at
    /// offset 32, and trailing padding rounds the size up to 36.
    /// </summary>
    public struct STS_INFO
    {
        public UInt32 siSize;
        public float siAzimuth,
            siElevation,
            siLevelX,
            siLevelY,
            siPitch,
            siYaw,
            siRoll;

        [MarshalAs(UnmanagedType.U1)]
        public bool srDistanceError;
    }

    /// <summary>
    /// The two UInt32 fields and nine floats take 44 bytes. srOpMode, a four-byte enum, fills
    /// offsets 44 to 47, srDistanceError sits at 48, and padding brings the size to 52.
    /// </summary>
    public struct STS_RAWINFO
    {
        public UInt32 srSize,
            srStatus;

        public float srPosX,
            srPosY,
            srPosZ,
            srAzimuth,
            srElevation,
            srLevelX,
            srLevelY,
            tgAirTemp,
            Target_Velocity;

        public OPERATION_MODE srOpMode;

        [MarshalAs(UnmanagedType.U1)]
        public bool srDistanceError;
    };

    /// <summary>
    /// PointTo takes this struct by ref. The leading one-byte flag comes before the three floats,
    /// so the floats start after alignment padding.
    /// </summary>
    public struct TARGET_Cartesian
    {
        [MarshalAs(UnmanagedType.U1)]
        public bool InPosition; // Is not really used in Tracker.dll. Must be false.

        public float x, y, z;
    };

    public struct TARGET_EX
    {
        [MarshalAs(UnmanagedType.U1)]
        public bool JogMode;

        [MarshalAs(UnmanagedType.U1)]
        public bool InPosition;

        public float Azimuth,
            Elevation,
            tg_AZ,
            tg_EL;
    };

    /// <summary>
    /// JogTo takes this struct by ref. The two leading flags and the two trailing flags are each
    /// one byte because of U1.
    /// </summary>
    public struct TARGET_EXTENDED
    {
        [MarshalAs(UnmanagedType.U1)]
        public bool JogMode;

        [MarshalAs(UnmanagedType.U1)]
        public bool InPosition;

        public float Azimuth, Elevation;

        [MarshalAs(UnmanagedType.U1)]
        public bool ApplyOffset;

        [MarshalAs(UnmanagedType.U1)]
        public bool UseCompensated;
    }

    /// <summary>
    /// Here InPosition follows the floats, whereas JOGNSEARCH and TARGET_EXTENDED put it first. The
    /// order must be kept as written, because moving the field changes every offset the marshaller
    /// computes.
    /// </summary>
    public struct TARGET_JOG
    {
        [MarshalAs(UnmanagedType.U1)]
        public bool JogMode;

        public float Azimuth,
            Elevation;

        ///
        /// 0: Converge finished.
        /// 1: Converge ongoing.
        ///
        [MarshalAs(UnmanagedType.U1)]
        public bool InPosition;
    };

    public struct TARGET_POLAR
    {
        [MarshalAs(UnmanagedType.U1)]
        public bool InPosition;

        public float Azimuth,
            Elevation,
            Distance;
    };

    /// <summary>
    /// Under default packing, dwSize and iTaskID take offsets 0 to 7 and bSuccess sits at 8. Three
    /// padding bytes follow, so iErrorCode starts at offset 12.
    /// </summary>
    public struct TASK_RESULT
    {
        public uint dwSize;
        public int iTaskID;
        [MarshalAs(UnmanagedType.U1)]
        public bool bSuccess;
        public int iErrorCode;
        public int iResult1;
        public int iResult2;
        public F_VECTOR3 fv3;
    };

    /// <summary>
    /// gszPort stores only an address. The struct does not own or copy the text it points to, so
    /// that memory must outlive every use of the struct.
    /// </summary>
    public struct TCKCOMMUPORT
    {
        public IntPtr gszPort;
        public UInt32 BaudRate;
        public byte ByteSize,
                    Parity,
                    StopBits;
    };

    public struct TCKDIAGDATA
    {
        public ENC_VECTOR lj;

        public I_VECTOR2 AQB;

        public F_VECTOR2 AQBOff;

        public F_VECTOR2 PE;

        public float AzSpeed, ElSpeed;

        [MarshalAs(UnmanagedType.U1)]
        public bool Laser_Path_Error;

        public F_VECTOR4 EnvData;

        public float ivision_x, ivision_y, ivision_int;

        public TCKESSENTIALDATA RealTime;
    }

    /// <summary>
    /// The implicit values are NORMAL 0, ERROR_SERVO_ERROR 1, ERROR_LOST_TRACK 2 and
    /// ERROR_HOME_FAILED 3.
    /// </summary>
    public enum TCKERROR
    {
        NORMAL,

        ERROR_SERVO_ERROR,

        ERROR_LOST_TRACK,

        ERROR_HOME_FAILED //FREEZE ERROR
    }

    /// <summary>
    /// This struct nests F_ vectors, a four-float inline array and IPROBE3_DATA, so its size
    /// depends on those nested types. Field order must match whatever fills it.
    /// </summary>
    public struct TCKESSENTIALDATA
    {
        public Int32 HeartBeat;

        public TRACKEROPMODE Mode;                    // Operation mode(Base/Tg) 4

        public F_VECTOR4 CurPos;                    // Base/Target photo voltages & rates

        public F_VECTOR4 BasePhoto;

        public F_VECTOR4 TgPhoto;

        public float Laser; //raw voltage

        public F_VECTOR2 BaseTilt;                    // Base tilt voltages(x, y)

        public F_VECTOR2 TgTilt;                    // Target tilt voltages(x, y)

        // Environment
        public float airTemp,
            airPressure,
            airHumidity;    // 0..1 scale

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public float[] materialTemp; //bottom, left, right, top, 20(-50 to 200)

        public float tgAirTemp;                       // Target side air temperature

        public int sysStatus;

        public short tgStatus;

        public UInt16 wFCmd;                       //freeze command
        //from C3D to Tracker for command freeze operation.
        //0: NOP
        //1~5: Freeze APC1~APC5
        public F_VECTOR4 HomePos; // Encoder positions when system is homed

        public float LaserTubeIntensity,
                    ADMTemp1,
                    ADMTemp2,
                    ADMLaserIntensity,
                    LaserTubeTemp,
                    ADMDistance;

        public IPROBE3_DATA ip3Data;

        [MarshalAs(UnmanagedType.U1)]
        public bool bOpticalRefSwitchOn;

        public float fOpticalTempSensor1,
            fOpticalTempSensor2;//Temperature sensors to monitor temp changes in shield and measuring fiber area

        public uint ADM_Frequency;

        public F_VECTOR2 VProbeData;
        public uint VProbeIntensity;
        public uint VProbeIdentifier;
    }

    public struct TCKSTATUS
    {
        public TRACKEROPMODE CurOpMode;       /// If transition complete, this is the CurOpMode, otherwise it is the TgOpMode

        public TCKERROR TckError;
        [MarshalAs(UnmanagedType.U1)]
        public bool MoveComplete;    /// Check whether a mode is converged.
    }

    /// <summary>
    /// Each PIDBLK in the first block is followed by an F_VECTOR2 placeholder. Dropping any
    /// placeholder would move every later field, so they must stay even if their values are
    /// ignored.
    /// </summary>
    public struct TCKSYSTEMPARAM
    {
        public PIDBLK BaseElServoParam; // servo loop for closure
        public F_VECTOR2 BaseElServoReserved; // For compatible with SPATIALtm on Windows CE
        public PIDBLK BaseAzServoParam;
        public F_VECTOR2 BaseAzServoReserved;
        public PIDBLK TgElServoParam;
        public F_VECTOR2 TgElServoReserved;
        public PIDBLK TgAzServoParam;
        public F_VECTOR2 TgAzServoReserved;
        public PIDBLK BaseElTrackParam; // track loop for closure
        public F_VECTOR2 BaseElTrackReserved; // For compatible with SPATIALtm on Windows CE
        public PIDBLK BaseAzTrackParam;
        public F_VECTOR2 BaseAzTrackReserved;
        public PIDBLK TgElTrackParam;
        public F_VECTOR2 TgElTrackReserved;
        public PIDBLK TgAzTrackParam;
        public F_VECTOR2 TgAzTrackReserved;
        public PIDBLK BaseElAzVelReserved,
                    BaseElVelReserved,
                    ElDamperParam, // Type II system(Second Order Response) for tracking - Residual oscillation reduction
                    AzDamperParam,
                    TgElDamperParam,
                    TgAzDamperParam;
        public PIDBLK ElInnovoDampCtrl, // INNOVO Damper
                    AzInnovoDampCtrl,
                    ElInnovoCtrl,
                    AzInnovoCtrl;
        public float BaseAzDamperKdReserved,
                    BaseElDamperKdReserved,
                    TgAzDamperKdReserved,
                    TgElDamperKdReserved,
                    AzExpoFilterReserved,
                    ElExpoFilterReserved;

        ///////////////////////
        // System Parameters //
        ///////////////////////
        public F_VECTOR4 HomePos, // Location of servo when homing does not work.
                        HomeIncrement; // Used by Encoders routines

        public float InitialTrackDistance, // Initial range for gathering rates

                    BasePhotoThreshold, // droping below is a loss of tilt lock
                    TgPhotoThreshold;   // droping below is a loss of tilt lock

        public F_VECTOR2 BasePhotoSetpt,
                        TgPhotoSetpt; // Setpoints for photo positions.

        public F_VECTOR4 MaxPhotoIntensity; // if photo intensity drops below this value, there's tilt lost

        public float TrackTuneUpDistance;

        public float LaserFactor;

        public int BaseElEncoderLines, // resolution = 4*lines*subdivision
                    BaseElEncoderSubdivision,

                    BaseAzEncoderLines,
                    BaseAzEncoderSubdivision,

                    TgElEncoderLines,
                    TgElEncoderSubdivision,

                    TgAzEncoderLines,
                    TgAzEncoderSubdivision;

        // Base / Target photo correction factors. Not used in SPATIALtm for CE
        public F_VECTOR4 BasePhotoFactor,
                        TgPhotoFactor;

        // Environment Compensation Parameters
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] K_pressure;
        /// <summary>
        /// K_pressure and K_temp are each marshalled as exactly three inline floats, placed
        /// directly before ref_pressure and ref_temp respectively.
        /// </summary>
        public float ref_pressure;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] K_temp;
        public float ref_temp;

        public float RollScaleFactor,
                    RollNormFactor;
    }

    //
    // Parameters to tune TrackerII from Host
    //
    public struct TCKSYSTEMPARAM2
    {
        /// <summary>
        /// Unlike TCKSYSTEMPARAM, these PIDBLK groups have no F_VECTOR2 placeholders between them,
        /// so the two parameter structs have different layouts and cannot be reinterpreted as each
        /// other.
        /// </summary>
        public PIDBLK BaseElServoParam, // servo loop for closure
                    BaseAzServoParam,
                    TgElServoParam,
                    TgAzServoParam;

        public PIDBLK BaseElTrackParam, // track loop for closure
                    BaseAzTrackParam,
                    TgElTrackParam,
                    TgAzTrackParam;

        public PIDBLK ElDamperParam, // Type II system(Second Order Response) for tracking - Residual oscillation reduction
                    AzDamperParam,
                    TgElDamperParam,
                    TgAzDamperParam,
                    ElTachSimuParam,
                    AzTachSimuParam;

        ///////////////////////
        // System Parameters //
        ///////////////////////

        public F_VECTOR4 HomePos, // Location of servo when homing does not work.

            HomeSpeed; // Speed for Homing.

        public float InitialTrackDistance, // Initial range for gathering rates

                    TrackTuneUpDistance,

                    BasePhotoThreshold,     // droping below is a loss of tilt lock
                    TgPhotoThreshold;       // droping below is a loss of tilt lock

        public F_VECTOR2 BasePhotoSetpt,
                        TgPhotoSetpt; // Setpoints for photo positions.

        public float LaserFactor;

        public int BaseElEncoderLines, // resolution = 4*lines*subdivision
                    BaseElEncoderSubdivision,

                    BaseAzEncoderLines,
                    BaseAzEncoderSubdivision,

                    TgElEncoderLines,
                    TgElEncoderSubdivision,

                    TgAzEncoderLines,
                    TgAzEncoderSubdivision;

        // Base / Target photo correction factors. Not used in SPATIALtm for CE
        public F_VECTOR4 BasePhotoFactor,
                        TgPhotoFactor;

        public float RollScaleFactor,
                    RollNormFactor;

        //
        // Index Search parameters
        //
        public float ElIdxSearchVoltage,
                    AzIdxSearchVoltage,
                    TgElIdxSearchVoltage,
                    TgAzIdxSearchVoltage;

        public Int32 IdxSearchTimeCycle;

        public float prev_idx_pos_x,
                    prev_idx_pos_y,
                    idx_search_no_move,
                    idx_search_moving;

        public float index_search_delta_pulse_found;

        /// <summary>
        /// Both flags are one byte each. Because they come right after a float, two padding bytes
        /// follow before the Int32 PathErrorClearedWaitTime.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool el_idx_pulse_crossed, az_idx_pulse_crossed;

        //
        // Cross checking code parameter..
        //
        public float El_horizontal_Angle;

        //
        // PathError Clear Param 
        //
        public Int32 PathErrorClearedWaitTime;

        //
        // For TTL 
        //
        public float search_frequency,
            search_multiplier;

        //
        // Default environment values
        //
        public float airTempDefault,
            airHumidityDefault,
            airPressureDefault,
            materialTempDefault;

        public float AirTemperature_scaleFactor,
            AirHumidity_scaleFactor,
            AirPressure_scaleFactor;
        public PIDBLK ElInnovoDampCtrl, // INNOVO Damper
            AzInnovoDampCtrl,
            ElInnovoCtrl,
            AzInnovoCtrl;
    }

    /// <summary>
    /// The implicit numbering runs from TCK_CAPTURE_IDLE 0 to TCK_CAPTURE_VPROBE_STATIC 16;
    /// TCK_CAPTURE_SCAN, for example, is 12. getDataCaptureMode and TrackerCapturingOperation
    /// exchange these numbers, so inserting a member would renumber every later entry.
    /// </summary>
    public enum TCK_CAPTUREMODE
    {
        TCK_CAPTURE_IDLE = 0,
        TCK_CAPTURE_FIFO,
        TCK_CAPTURE_STATIC_FSIGHT,
        TCK_CAPTURE_STATIC_FBSIGHT,
        TCK_CAPTURE_STATIC_FSIGHT_AUTO,
        TCK_CAPTURE_STATIC_FBSIGHT_AUTO,
        TCK_CAPTURE_DYNAMIC_TEMPORAL,
        TCK_CAPTURE_DYNAMIC_SPATIAL,
        TCK_CAPTURE_STATIC_SIGMA,
        TCK_CAPTURE_DYNAMIC_DISTANCE,
        TCK_CAPTURE_DYNAMIC_TIME,
        TCK_CAPTURE_NEST_READING,
        TCK_CAPTURE_SCAN,
        TCK_CAPTURE_EVENT_ONLY,
        TCK_CAPTURE_TEMPORAL_RATEFILTER,
        TCK_CAPTURE_DYNAMIC_RATEFILTER,
        TCK_CAPTURE_VPROBE_STATIC,
    }

    public struct TCK_LATCHED_DATA
    {
        [MarshalAs(UnmanagedType.U1)]
        public bool dataAvailable;

        public Int32 timeStamp;
        public F_VECTOR4 photoSensor;
        public F_VECTOR2 anglePos;
        public float laser;

        public byte SysStatus;
    }

    /// <summary>
    /// Four floats, 16 bytes, with no padding.
    /// </summary>
    public struct THIRDORDERFACTOR
    {
        public float a0, a1, a2, a3;
    }

    /// <summary>
    /// The values run IDLE 0 through PRELOAD 10 with no gaps. OPERATION_MODE numbers its members
    /// differently, and a cast between the two keeps the number, not the name: TACH_TUNE (4) cast
    /// to OPERATION_MODE gives an unnamed 4.
    /// </summary>
    public enum TRACKEROPMODE
    {
        IDLE = 0,

        TPOSITION,

        TRACK,

        TRACK_IDLE,

        TACH_TUNE,

        IDX_SEARCHING,

        SERVO_FIRSTUSE,

        SEARCH,

        ADM_SEARCH,

        CAM_SEARCH,

        PRELOAD
    }

    /// <summary>
    /// The implicit values run TRACKERII 0 to V_PROBE 5.
    /// </summary>
    public enum TRACKERSERIES
    {
        TRACKERII,
        TRACKERIIPLUS,
        INTELLIPROBE,
        INTELLIPROBE_III,
        TRACKER6D,
        V_PROBE
    }

    /// <summary>
    /// ADM_PLUS_IFM is 0 and ADM_ONLY is 1, so a default-initialised field of this type reads as
    /// ADM_PLUS_IFM.
    /// </summary>
    public enum TRACKER_ADM_TYPE
    {
        ADM_PLUS_IFM,

        ADM_ONLY
    };
}
