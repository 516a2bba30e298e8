/*
 * Declares the managed shapes of the data exchanged with a native tracker device API, and the
 * interface through which the add-in drives that device. The structs are plain value types with
 * sequential layout, so the order of the fields is the binary layout both sides read and write.
 * The MarshalAs attributes shrink each bool to one byte and place arrays inline. Most device calls
 * return an int status and write their results into ref struct parameters, for example GetRTData
 * filling a REALTIME_INFO snapshot. The enums supply the numeric codes for modes, tasks and
 * models, and taskCallBackDelegate lets native code call back into managed code using cdecl.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace APIWrapper
{
	public struct F_VECTOR2
	{
		public float x;
		public float y;
	}
	public struct F_VECTOR3
	{
		public float x;
		public float y;
		public float z;
	}
	public struct F_VECTOR4
	{
		public float x;
		public float y;
		public float z;
		public float w;
	}
	public struct D_VECTOR2
	{
		public double x;
		public double y;
	}
	public struct D_VECTOR3
	{
		public double x;
		public double y;
		public double z;
	}
	public struct D_VECTOR4
	{
		public double x;
		public double y;
		public double z;
		public double w;
	}

	public struct I_VECTOR2
	{
		public int x;
		public int y;
	}
	public struct DUAL_LEVEL
	{
		public float level_x;
		public float level_y;
	}

	public enum TRACKER_TYPE {
	        TRACKER_OLD_DEV = 1,
	        TRACKER_OT_PLUS = 10,
	        TRACKER_T3 = 20,
	        TRACKER_T3_PLUS = 30,
	        TRACKER_RADIAN = 40,
	        TRACKER_NEWEST = 50,
	        TRACKER_OT_TWO = 60,
	        TRACKER_UNKNOWN = 1000
	};

	/// <summary>
	/// One tracker-state snapshot, filled through GetRTData. Keep the field order and types as they
	/// are: inserting, removing or retyping a field shifts the offset of every later field, so
	/// incoming data would land in the wrong members. Each bool is marshalled as one byte instead
	/// of the default four-byte Win32 BOOL.
	/// </summary>
	public struct REALTIME_INFO
	{
		/* Tracker Status */
		[MarshalAs(UnmanagedType.U1)] public bool Warm_Up_Time;
		[MarshalAs(UnmanagedType.U1)] public bool Laser_Path_Error;
		[MarshalAs(UnmanagedType.U1)] public bool Laser_Dist_Error;
		[MarshalAs(UnmanagedType.U1)] public bool External_Switch;
		[MarshalAs(UnmanagedType.U1)] public bool Filtering_Switch;
		[MarshalAs(UnmanagedType.U1)] public bool TrueIFM;
		[MarshalAs(UnmanagedType.U1)] public bool bWeather;
		[MarshalAs(UnmanagedType.U1)] public bool bFrontSight;
		/// <summary>
		/// An enum field marshals as its underlying int, so these four bytes carry an
		/// OPERATION_MODE code. A number the enum does not name still arrives as that plain number.
		/// </summary>
		public OPERATION_MODE Operation_Mode;
		public UInt32 Time_Stamp;
		public float Laser_Intensity;
		public float Laser_Distance;
		public float Laser_Distance_Filter;
		public float Current_Position_AZ;
		public float Current_Position_EL;
		public float Current_Position_AZ_Filter;
		public float Current_Position_EL_Filter;
		public float Air_Temperature;
		public float Air_Pressure;
		public float Air_Humidity;
		public float Body_Temperature;
		public UInt32 ADM_Frequency;
		public float Current_Position_X;
		public float Current_Position_Y;
		public float Current_Position_Z;
		public float Current_Position_X_Filte;
		public float Current_Position_Y_Filte;
		public float Current_Position_Z_Filte;
		public float Target_Velocity;
		public float Photo_X;
		public float Photo_Y;
		/// <summary>
		/// ByValArray with SizeConst 3 places three floats inline at this point in the struct
		/// instead of a pointer, so it takes twelve bytes of the layout.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
		public float[] MatTemp;
		public float fUncalibratedDistance;
		public float Level_X;
		public float Level_Y;
		[MarshalAs(UnmanagedType.U1)] public bool LevelX_OverLimit;
		[MarshalAs(UnmanagedType.U1)] public bool LevelY_OverLimit;
		public float ADM_Intensity;
		public float ADM_Temp1;
		public float ADM_Temp2;
		public float ADM_Tube_Intensity;
		public float ADM_Tube_Temp;
		public float ADM_Distance;
		public int admstate;
		[MarshalAs(UnmanagedType.U1)] public bool AdmIntensityLow;
		[MarshalAs(UnmanagedType.U1)] public bool AdmNoReading;
		[MarshalAs(UnmanagedType.U1)] public bool AdmHWFail;
		[MarshalAs(UnmanagedType.U1)] public bool AdmReferenceWarning;
		[MarshalAs(UnmanagedType.U1)] public bool TGLevelX_OverLimit;
		[MarshalAs(UnmanagedType.U1)] public bool TGLevelY_OverLimit;
		public short Status;
		public float TgTilt_X;
		public float TgTilt_Y;
		public float TgPos_AZ;
		public float TgPos_EL;
		public float NormalVec_I;
		public float NormalVec_J;
		public float NormalVec_K;
		public float dpitch;
		public float dyaw;
		public float droll;
		public float HzAngle;
		public float VtAngle;
		public float tgAirTemp;
		/// <summary>
		/// Nested vector structs are embedded by value, so Probe_Attitude adds three doubles at
		/// this position. Depending on the offset reached so far, the marshaller may insert padding
		/// first to align the doubles.
		/// </summary>
		public D_VECTOR3 Probe_Attitude;
		public D_VECTOR4 PhotoReading;
		public D_VECTOR3 ProbeTip_Position;
		public F_VECTOR3 IP_RTTip;
		public F_VECTOR3 ResetPosition;
		public Int64 ProbeTS;
		public int wCmd;
		public int status_ind;
		public float fEncRoll;
		public float fEncYaw;
		public float fCentroidX;
		public float fCentroidY;
		public Int16 sTriggerIP;
		public Int16 sTriggerT3;
		[MarshalAs(UnmanagedType.U1)] public bool bProbeTrigger;
		[MarshalAs(UnmanagedType.U1)] public bool b_ValidTip;
		[MarshalAs(UnmanagedType.U1)] public bool bIsLaserLockonIP;
		public UInt16 usCamFrameCounter;
		public byte camStatus;
		public byte auxStatus;
		public byte pwrStatus;
		public byte pciStatus;
		public byte encStatus;
		public byte probeTip;
	}

	public struct TARGET_JOG
	{
		[MarshalAs(UnmanagedType.U1)] public bool JogMode;
		public float Azimuth;
		public float Elevation;
		[MarshalAs(UnmanagedType.U1)] public bool InPosition;
	}

	/// <summary>
	/// Codes reported in REALTIME_INFO.Operation_Mode. Each value is shared with a TRACKEROPMODE
	/// member: 0 IDLE, 1 TPOSITION, 2 TRACK, 3 TRACK_IDLE, 5 IDX_SEARCHING, 7 SEARCH and 9
	/// CAM_SEARCH. The values 4, 6, 8 and 10 have names only there, so a reported 4 cast to this
	/// type shows as the bare number 4.
	/// </summary>
	public enum OPERATION_MODE {
	        OP_Idle = 0,
	        OP_Position = 1,
	        OP_Track = 2,
	        OP_TIdle = 3,
	        OP_IndexSearch = 5,
	        OP_SpiralSearch = 7,
	        OP_CameraSearch = 9
	};

	public enum TRACKEROPMODE {
	        IDLE = 0,
	        TPOSITION = 1,
	        TRACK = 2,
	        TRACK_IDLE = 3,
		TACH_TUNE = 4,
		IDX_SEARCHING = 5,
	        SERVO_FIRSTUSE = 6,
	        SEARCH = 7,
	        ADM_SEARCH = 8,
	        CAM_SEARCH = 9,
		PRELOAD = 10
	};

	public enum API_IP_BUTTON_STATUS{
	       BUTTON_UNDEFINED = -1,
	       BUTTON_UP = 0,
	       BUTTON_DOWN = 1,
	       BUTTON_DCLICKED = 2,
	       BUTTON_HOLDING = 3
	};

	/// <summary>
	/// Passed by ref to JogTo. Both flags come before the angles here, whereas TARGET_JOG places
	/// them on either side of the angles. The two structs are therefore not interchangeable, even
	/// though they share field names.
	/// </summary>
	public struct TARGET_EXTENDED
	{
		[MarshalAs(UnmanagedType.U1)] public bool JogMode;
		[MarshalAs(UnmanagedType.U1)] public bool InPosition;
		public float Azimuth;
		public float Elevation;
		[MarshalAs(UnmanagedType.U1)] public bool ApplyOffset;
		[MarshalAs(UnmanagedType.U1)] public bool UseCompensated;
	}

	public enum LEDSTATUS {
	        NOREADY = 0,
	        ON = 1,
	        OFF = 2,
	        BLINKING = 3,
	        ADMFLY = 4
	};

	public enum LEDSTATE {
	        GREENLIGHT_ON = 0,
	        GREENLIGHT_BLINKING = 1,
	        RED_ON = 2,
	        RED_BLINKING = 3
	};

	/// <summary>
	/// bSuccess is one byte sitting between Int32 fields, so with default packing the layout has
	/// dwSize at 0, iTaskID at 4, bSuccess at 8, then padding, with iErrorCode at 12.
	/// </summary>
	public struct TASK_RESULT
	{
		/** The size of the structure. */
		public UInt32 dwSize;
		/** The associated task id */
		public Int32 iTaskID;
		/** Did it execute successfully ? */
		[MarshalAs(UnmanagedType.U1)] public bool bSuccess;
		/** When execution fails, it is the error code. */
		public Int32 iErrorCode;
		/** If there is extra result from APIClient, put it to result1/result2 */
		public Int32 iResult1;
		public Int32 iResult2;
		public F_VECTOR3 fv3;
	};

	/// <summary>
	/// Only the first member has an explicit value, so each later member is one more than the one
	/// before it. For example, APIDEVICE_HOME is 3, APIDEVICE_IP_OFFSETCAL is 29 and
	/// APIDEVICE_GENERIC is 41. Inserting or reordering members shifts every later code, and those
	/// codes would then no longer match the numbers the device API uses.
	/// </summary>
	public enum APIDEVICE_TASK{   
		APIDEVICE_IDLE = 0,  
		APIDEVICE_CONNECT,   
		APIDEVICE_DISCONNECT,  
		APIDEVICE_HOME,	
		APIDEVICE_JOGBY,	 
		APIDEVICE_JOGTO,	 
		APIDEVICE_POINTTO,	
		APIDEVICE_SPIRAL_SEARCH,
		APIDEVICE_ADM_SEARCH,   
		APIDEVICE_TARGET_SEARCH,
		APIDEVICE_ACC_SEARCH,   	
		APIDEVICE_VIRTUAL_LEVEL,
		APIDEVICE_NESTREADING,
		APIDEVICE_ADMBEAMOFFSET,
		APIDEVICE_REMOTEHOME,
		APIDEVICE_BKSIGHT_OPERATION,
		APIDEVICE_BKSIGHT_CHECKING,
		APIDEVICE_QVC,
		APIDEVICE_SWITCH_IDLE,
		APIDEVICE_SWITCH_POSITION,
		APIDEVICE_SWITCH_TRACK,
		APIDEVICE_SWITCH_TRACK_TUNE,
		APIDEVICE_POWER_ENABLE,
		APIDEVICE_POWER_DISABLE,
		APIDEVICE_INDEX_SEARCH,
		APIDEVICE_STS_INDEX,
		APIDEVICE_STS_JOGBY,
		APIDEVICE_STS_JOGTO,
		APIDEVICE_IP_SINGLEMEAS,
		APIDEVICE_IP_OFFSETCAL,
		
		APIDEVICE_IP_GLBMODEL,
		APIDEVICE_IS_SCAN,
		
		APIDEVICE_IP_SCAN,
		APIDEVICE_HOLD_POSITION,
		APIDEVICE_IP_INSPECT,
		
		APIDEVICE_JOG_SEARCH,
		
		APIDEVICE_EXTERNAL_TRIGGER,
		
		APIDEVICE_WIRELESS_LOOPBACK,
		APIDEVICE_DISABLE_WIRELESS_LOOPBACK,
		APIDEVICE_SWITCH_PRELOAD,
		APIDEVICE_INNOVO_DATA,
		APIDEVICE_GENERIC
	};
	
	/// <summary>
	/// Filled through GetModel. The values are explicit and sparse, so a reported number outside
	/// these six is still a valid enum value, just an unnamed one.
	/// </summary>
	public enum APIDEVICE_MODEL{
		APIDEVICE_TRACKER = 320,
		APIDEVICE_IPROBE = 330,
		APIDEVICE_IPROBE3 = 331,
		APIDEVICE_STS = 340,
		APIDEVICE_ISCANNER = 350,
		APIDEVICE_VPROBE = 360		
	}

	public enum TCK_CAPTUREMODE{
	        TCK_CAPTURE_IDLE = 0,
	        TCK_CAPTURE_FIFO = 1,
	        TCK_CAPTURE_STATIC_FSIGHT = 2,
	        TCK_CAPTURE_STATIC_FBSIGHT = 3,
	        TCK_CAPTURE_STATIC_FSIGHT_AUTO = 4,
	        TCK_CAPTURE_STATIC_FBSIGHT_AUTO = 5,    
	        TCK_CAPTURE_DYNAMIC_TEMPORAL = 6,
	        TCK_CAPTURE_DYNAMIC_SPATIAL = 7,
	        TCK_CAPTURE_STATIC_SIGMA = 8,
	        TCK_CAPTURE_DYNAMIC_DISTANCE = 9,
	        TCK_CAPTURE_DYNAMIC_TIME = 10,
	        TCK_CAPTURE_NEST_READING = 11,
	        TCK_CAPTURE_SCAN = 12,
	        TCK_CAPTURE_EVENT_ONLY = 13,
		TCK_CAPTURE_TEMPORAL_RATEFILTER = 14,
		TCK_CAPTURE_DYNAMIC_RATEFILTER = 15
	};
	
	public enum INNOVO_CAMERA_MODE{
	   INNOVO_OFF = 0,
	   SINGLE_SMR_ON =1,
	   MULTI_SMR_ON = 2,
	   MANUAL_SMR_MODE_ON = 3,
	   INNOVO_CALIB_ON = 4,
	   SHAKE2DRIVE_ON = 5,
	   TEACHING_ON = 6,
	   TEACH_EXECUTE_ON = 7,
	   VIDEO_MODE_ON = 8
	};

	/// <summary>
	/// The attribute makes the marshaller produce a cdecl function pointer when a delegate of this
	/// type is handed to native code, as ConnectFunc does. Native code keeps only that pointer, so
	/// the delegate instance must stay referenced for as long as callbacks can arrive; otherwise
	/// the garbage collector may reclaim it.
	/// </summary>
	[ UnmanagedFunctionPointerAttribute( CallingConvention.Cdecl ) ]
	public delegate void taskCallBackDelegate(IntPtr p1, IntPtr p2);

	/// <summary>
	/// Calls return an int status. The weather station treats 0 as success and passes any other
	/// value to DisplayAPIErrorMessage. Methods with ref parameters deliver their results by
	/// writing into the caller's variables.
	/// </summary>
	public interface InterfaceAPIDevice
	{
		int PassPath(String p); // Used for LaserTracker API only

		int PassIP(byte zero, byte one, byte two, byte three); // Used for iProbe3 and Scanner only
		int ConnectFunc(taskCallBackDelegate del);
		int HomeFunc(int x);
		int Disconnect();
		int OpenIVisionDlg(); // Used for iProbe3 and Scanner only
		int ToggleCameraForBeamCatch(bool on); // Used for iProbe3 and Scanner only
		int EnableCamera(Int64 avgTime); // Used for iProbe3 and Scanner only
		int StartCamera(int numberOfTimes); // Used for iProbe3 and Scanner only
		int JogBy( ref TARGET_JOG jog);
		int GetRTData( ref REALTIME_INFO rtInfo);
		int JogTo( ref TARGET_EXTENDED tarEx);
		int TargetSearch(float fEstDis);
		int AccSearch(); // Used for getting accurate range after target searching
		int GetModel( ref APIDEVICE_MODEL eModel);
		int VirtualLevel();
		int AbortTask();

		int BKSightOperation();
		int BKSightChecking();
		int getBKCheckingResult(ref D_VECTOR4 dv4, ref D_VECTOR2 dv2, ref bool chkPass);
		int startSigmaMeasure(UInt64 avgTime, ref IntPtr hDone, int sigma); 
		int getSigmaMeasurement(ref D_VECTOR3 result, ref bool bDone, ref bool bValid, ref double average, ref double max, ref double rms);

		// For iProbe3 and iScanner
		int TrackerCommandTrigger(); // send trigger pulse to iProbe3

		// For Innovo
		int StartStreaming(System.IntPtr p); // fast streaming - code6
		int StopStreaming();
		int getVirtualLevelFrame(ref double xx, ref double yy);
		int applyVirtualLevel(double xx, double yy); // directly applying virtual level

		// For iProbe3
		int getActiveProbeStylus(ref F_VECTOR4 tipoffset, ref float diameter, IntPtr id, ref bool isVertical, ref UInt32 tipPos);

		int startDynaDisMeasure(float fDis, bool bWarning);
		bool getMeasurement(ref D_VECTOR4 dv4);
		int startRateFilterMeasure(int iPeriod, bool bWarning);
		bool getRateFilterMeasurement(ref D_VECTOR4 dv4);

		int stopMeasure();

		/// <summary>
		/// Default parameter values on an interface method are taken from the interface at the call
		/// site. A call that omits dwUpdateRate, such as the one in the weather station's
		/// SetWeather, therefore passes 5000 whatever the implementation declares.
		/// </summary>
		int setEnvironment(float fAirPressure, float fAirTemperature, float fHumidity, bool bUseSensorReading, UInt32 dwUpdateRate = 5000u);
		
		
		void DisplayAPIErrorMessage(int errorCode);
		 
		int getTrackerType(StringBuilder trackerTypeStr, ref TRACKER_TYPE type);
	};
}
