/*
 * Declares the enums and plain data structs that mirror native tracker API types, so values can
 * cross platform-invoke marshaling with fixed integer codes and byte layouts. The enums pin the
 * integer codes for device models, tasks, accessories and modes. The sequential structs fix field
 * order and size, and their MarshalAs attributes set bool widths and inline array lengths. The
 * explicit-layout structs overlay fields at offset zero, so the same bytes can be read as
 * different types. Many structs embed others inline, such as vectors inside records, so changing
 * one layout shifts the offsets of every struct that contains it.
 */
using System;
using System.Runtime.InteropServices;
using static BrivoRio.Constants;

namespace BrivoRio
{
    #region APIDefined Enum types
    /// <summary>
    /// Every member has an explicit value, so the codes are not contiguous: 330 and 331 sit side by
    /// side while the rest are ten apart. The codes travel as raw ints, so renumbering one changes
    /// what it matches.
    /// </summary>
    public enum APIDEVICE_MODEL : int
    {
        APIDEVICE_TRACKER = 320,
        APIDEVICE_IPROBE = 330,
        APIDEVICE_IPROBE3 = 331,
        APIDEVICE_STS = 340,
        APIDEVICE_ISCANNER = 350,
        APIDEVICE_VPROBE = 360
    };

    /// <summary>
    /// Values run from 0 to 42 with each integer used once, so casting any int in that range lands
    /// on a named member; any other int still casts but matches no name.
    /// </summary>
    public enum APIDEVICE_TASK : int
    {
        APIDEVICE_IDLE = 0,
        APIDEVICE_CONNECT = 1,
        APIDEVICE_DISCONNECT = 2,
        APIDEVICE_HOME = 3,
        APIDEVICE_JOGBY = 4,
        APIDEVICE_JOGTO = 5,
        APIDEVICE_POINTTO = 6,
        APIDEVICE_SPIRAL_SEARCH = 7,
        APIDEVICE_ADM_SEARCH = 8,
        APIDEVICE_TARGET_SEARCH = 9,
        APIDEVICE_ACC_SEARCH = 10,
        APIDEVICE_VIRTUAL_LEVEL = 11,
        APIDEVICE_NESTREADING = 12,
        APIDEVICE_ADMBEAMOFFSET = 13,
        APIDEVICE_REMOTEHOME = 14,
        APIDEVICE_BKSIGHT_OPERATION = 15,
        APIDEVICE_BKSIGHT_CHECKING = 16,
        APIDEVICE_QVC = 17,
        APIDEVICE_SWITCH_IDLE = 18,
        APIDEVICE_SWITCH_POSITION = 19,
        APIDEVICE_SWITCH_TRACK = 20,
        APIDEVICE_SWITCH_TRACK_TUNE = 21,
        APIDEVICE_POWER_ENABLE = 22,
        APIDEVICE_POWER_DISABLE = 23,
        APIDEVICE_INDEX_SEARCH = 24,
        APIDEVICE_STS_INDEX = 25,
        APIDEVICE_STS_JOGBY = 26,
        APIDEVICE_STS_JOGTO = 27,
        APIDEVICE_IP_SINGLEMEAS = 28,
        APIDEVICE_IP_OFFSETCAL = 29,
        APIDEVICE_IP_GLBMODEL = 30,
        APIDEVICE_IS_SCAN = 31,
        APIDEVICE_IP_SCAN = 32,
        APIDEVICE_HOLD_POSITION = 33,
        APIDEVICE_IP_INSPECT = 34,
        APIDEVICE_JOG_SEARCH = 35,
        APIDEVICE_EXTERNAL_TRIGGER = 36,
        APIDEVICE_WIRELESS_LOOPBACK = 37,
        APIDEVICE_DISABLE_WIRELESS_LOOPBACK = 38,
        APIDEVICE_SWITCH_PRELOAD = 39,
        APIDEVICE_INNOVO_DATA = 40,
        APIDEVICE_ACC_SINGLEMEAS = 41,
        APIDEVICE_GENERIC = 42
    };

    /// <summary>
    /// API_NONE is 0, so a zero-initialized field of this type reads as API_NONE.
    /// </summary>
    public enum API_ACCESSORY : int
    {
        API_NONE = 0,
        API_STS = 1,
        API_IPROBE = 2
    };
    #endregion

    #region Structures

    /// <summary>
    /// Explicit layout puts _int at offset 0. The nested _bit type is only a type declaration, not
    /// a field, so a DATAMASK instance holds nothing but this one 32-bit word.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct DATAMASK
    {
        /// <summary>
        /// All flags packed into a single uint; the BitFieldInfo arguments on _bit describe the
        /// positions within this word.
        /// </summary>
        [FieldOffset(0)]
        public uint _int;

        /// <summary>
        /// Its auto-properties each have their own full uint backing field and are not overlaid on
        /// _int, so setting one does not by itself change the mask word.
        /// </summary>
        public struct _bit: IBitField
        {
            [BitFieldInfo(0, 1)]
            public uint TimeStamp { get; set; }
            [BitFieldInfo(1, 1)]
            public uint OpMode { get; set; }
            [BitFieldInfo(2, 1)]
            public uint BaseEl { get; set; }
            [BitFieldInfo(3, 1)]
            public uint BaseAz { get; set; }
            [BitFieldInfo(4, 1)]
            public uint TgEl { get; set; }
            [BitFieldInfo(5, 1)]
            public uint TgAz { get; set; }
            [BitFieldInfo(6, 1)]
            public uint Laser { get; set; }
            [BitFieldInfo(7, 1)]
            public uint BasePhotoXInt { get; set; }
            [BitFieldInfo(8, 1)]
            public uint BasePhotoXDist { get; set; }
            [BitFieldInfo(9, 1)]
            public uint BasePhotoYInt { get; set; }
            [BitFieldInfo(10, 1)]
            public uint BasePhotoYDist { get; set; }
            [BitFieldInfo(11, 1)]
            public uint TgPhotoXInt { get; set; }
            [BitFieldInfo(12, 1)]
            public uint TgPhotoXDist { get; set; }
            [BitFieldInfo(13, 1)]
            public uint TgPhotoYInt { get; set; }
            [BitFieldInfo(14, 1)]
            public uint TgPhotoYDist { get; set; }
            [BitFieldInfo(15, 1)]
            public uint BaseTiltX { get; set; }
            [BitFieldInfo(16, 1)]
            public uint BaseTiltY { get; set; }
            [BitFieldInfo(17, 1)]
            public uint TgTiltX { get; set; }
            [BitFieldInfo(18, 1)]
            public uint TgTiltY { get; set; }
            [BitFieldInfo(19, 1)]
            public uint TgRollDetector { get; set; }
            [BitFieldInfo(20, 1)]
            public uint LaserDistError { get; set; }
            [BitFieldInfo(21, 1)]
            public uint AdmIntensity { get; set; }
            [BitFieldInfo(22, 1)]
            public uint AdmDistance { get; set; }
            [BitFieldInfo(23, 1)]
            public uint AdmTemp1 { get; set; }
            [BitFieldInfo(24, 1)]
            public uint AdmTemp2 { get; set; }
            [BitFieldInfo(25, 1)]
            public uint AdmTubeIntensity { get; set; }
            [BitFieldInfo(26, 1)]
            public uint AdmTubeTempture { get; set; }
            /// <summary>
            /// Reserved is the only entry whose second argument is not 1; 27 plus 5 reaches 32, the
            /// width of _int, so every position of the word is covered.
            /// </summary>
            [BitFieldInfo(27, 5)]
            public uint Reserved { get; set; }
        }
    }

    /// <summary>
    /// Same pattern as DATAMASK but over a 64-bit ulong, because this flag list needs 40 positions,
    /// more than a uint holds.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct TCKDATAMASK
    {
        [FieldOffset(0)]
        public ulong _int;

        /// <summary>
        /// BitFieldNumberOfBits(64) matches the ulong width of _int; DATAMASK._bit carries no such
        /// attribute.
        /// </summary>
        [BitFieldNumberOfBits(64)]
        public struct _bit: IBitField
        {
            [BitFieldInfo(0, 1)]
            public uint TimeStamp { get; set; }
            [BitFieldInfo(1, 1)]
            public uint OpMode { get; set; }
            [BitFieldInfo(2, 1)]
            public uint BaseEl { get; set; }
            [BitFieldInfo(3, 1)]
            public uint BaseAz { get; set; }
            [BitFieldInfo(4, 1)]
            public uint LaserDistance { get; set; }
            [BitFieldInfo(5, 1)]
            public uint BasePhotoXInt { get; set; }
            [BitFieldInfo(6, 1)]
            public uint BasePhotoXDist { get; set; }
            [BitFieldInfo(7, 1)]
            public uint BasePhotoYInt { get; set; }
            [BitFieldInfo(8, 1)]
            public uint BasePhotoYDist { get; set; }
            [BitFieldInfo(9, 1)]
            public uint BaseTiltX { get; set; }
            [BitFieldInfo(10, 1)]
            public uint BaseTiltY { get; set; }
            [BitFieldInfo(11, 1)]
            public uint LaserDistError { get; set; }
            [BitFieldInfo(12, 1)]
            public uint LaserPathError { get; set; }
            [BitFieldInfo(13, 1)]
            public uint Current_X { get; set; }
            [BitFieldInfo(14, 1)]
            public uint Current_Y { get; set; }
            [BitFieldInfo(15, 1)]
            public uint Current_Z { get; set; }
            [BitFieldInfo(16, 1)]
            public uint Air_Temp { get; set; }
            [BitFieldInfo(17, 1)]
            public uint Air_Pressure { get; set; }
            [BitFieldInfo(18, 1)]
            public uint Mat_Temp1 { get; set; }
            [BitFieldInfo(19, 1)]
            public uint Mat_Temp2 { get; set; }
            [BitFieldInfo(20, 1)]
            public uint Mat_Temp3 { get; set; }
            [BitFieldInfo(21, 1)]
            public uint Mat_Temp4 { get; set; }
            [BitFieldInfo(22, 1)]
            public uint AdmIntensity { get; set; }
            [BitFieldInfo(23, 1)]
            public uint AdmDistance { get; set; }
            [BitFieldInfo(24, 1)]
            public uint AdmTemp1 { get; set; }
            [BitFieldInfo(25, 1)]
            public uint AdmTemp2 { get; set; }
            [BitFieldInfo(26, 1)]
            public uint TubeIntensity { get; set; }
            [BitFieldInfo(27, 1)]
            public uint TubeTemperature { get; set; }
            [BitFieldInfo(28, 1)]
            public uint OpticTempSensor1 { get; set; }
            [BitFieldInfo(29, 1)]
            public uint OpticTempSensor2 { get; set; }
            [BitFieldInfo(30, 1)]
            public uint OpticTrendCoef0 { get; set; }
            [BitFieldInfo(31, 1)]
            public uint OpticTrendCoef1 { get; set; }
            [BitFieldInfo(32, 1)]
            public uint IP3Pitch { get; set; }
            [BitFieldInfo(33, 1)]
            public uint IP3Yaw { get; set; }
            [BitFieldInfo(34, 1)]
            public uint IP3Roll { get; set; }
            [BitFieldInfo(35, 1)]
            public uint IP3EncRoll { get; set; }
            [BitFieldInfo(36, 1)]
            public uint IP3EncYaw { get; set; }
            [BitFieldInfo(37, 1)]
            public uint IP3TipX { get; set; }
            [BitFieldInfo(38, 1)]
            public uint IP3TipY { get; set; }
            /// <summary>
            /// Positions 0 through 39 are used, 40 in all, so the top 24 positions of the 64-bit
            /// word have no property.
            /// </summary>
            [BitFieldInfo(39, 1)]
            public uint IP3TipZ { get; set; }
        }
    }

    /// <summary>
    /// Under sequential layout the whole ADM_RAWINFO is embedded inline after aiSize, followed by
    /// three one-byte flags.
    /// </summary>
    public struct ADM_INFO
    {
        public uint aiSize;
        public ADM_RAWINFO aiRawInfo;
        /// <summary>
        /// U1 marshals each bool as a single byte instead of the default four-byte Win32 BOOL, so
        /// these three flags take three consecutive bytes and the native declaration must match.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool aiIntensityLow;
        [MarshalAs(UnmanagedType.U1)]
        public bool aiNoReading;
        [MarshalAs(UnmanagedType.U1)]
        public bool aiHWFail;
    };

    /// <summary>
    /// Nine fields of four bytes each, all 4-byte aligned, so there is no internal padding: 9 times
    /// 4 gives 36 bytes.
    /// </summary>
    public struct ADM_RAWINFO
    {
        public uint arSize;
        public float arIntensity;
        public float arTemperature1;
        public float arTemperature2;
        public float arTubeIntensity;
        public float arTubeTemperature;
        public float arDistance;
        public uint arTimeStamp;
        public float arThermalRate;
    };



    public struct ATTITUDE_ANGLE
    {
        public float pitch;
        public float yaw;
        public float roll;
    };

    public struct AUTODETECT_INFO
    {
        public int trackerCount;
        /// <summary>
        /// ByValArray with SizeConst 100 embeds 100 UInt32 values inline, 400 bytes, rather than a
        /// pointer to them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public UInt32[] SN;
        /// <summary>
        /// LPTStr marshals IP as a pointer to a character string, so only the pointer sits between
        /// the two 400-byte arrays; on current .NET it is a wide-character string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPTStr)]
        public string IP;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public UInt32[] WorkMode;
    };

    /// <summary>
    /// Double-precision record of readings whose field names match the TCKDATAMASK flag names, with
    /// MatTemperature held as four inline entries.
    /// </summary>
    public struct AVERAGE_BUFFER
    {
        public double Laser_Distance;
        public double Current_Position_AZ;
        public double Current_Position_EL;
        public double Current_Position_X;
        public double Current_Position_Y;
        public double Current_Position_Z;
        public double Level_X;
        public double Level_Y;
        /// <summary>
        /// Tck_PhotoReading embeds a D_VECTOR4 inline, 32 bytes, between Level_Y and ADM_Distance.
        /// </summary>
        public D_VECTOR4 Tck_PhotoReading;
        public double ADM_Distance;
        public double ADM_LaserIntensity;
        public double ADM_TubeIntensity;
        public double ADM_Temperature1;
        public double ADM_Temperature2;
        public double ADM_TubeTemperature;
        public double OpticTempSensor1;
        public double OpticTempSensor2;
        public double OpticTrendCoef0;
        public double OpticTrendCoef1;
        public double AirPressure;
        public double AirTemperature;
        /// <summary>
        /// Four doubles inline, 32 bytes; DTCKESSENTIALDATA.materialTemp holds three floats, so the
        /// two arrays differ in both length and element type.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public double[] MatTemperature;
        public double IP3_Pitch;
        public double IP3_Yaw;
        public double IP3_Roll;
        public double IP3_Enc_Roll;
        public double IP3_Enc_Yaw;
        public double IP3_TipX;
        public double IP3_TipY;
        public double IP3_TipZ;
    };

    /// <summary>
    /// Implicit values: ISA 0, EISA 1, VME 2, MICROCHANNEL 3, PCI 4.
    /// </summary>
    public enum BUSTYPE : int
    {
        ISA,
        EISA,
        VME,
        MICROCHANNEL,
        PCI
    };

    public struct CARTESIAN_REF
    {
        public float x;
        public float y;
        public float z;
    };

    /// <summary>
    /// Both arrays start at offset 0, so the same native block is described both as 56 bytes and as
    /// 12 floats.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct Char2F
    {
        [FieldOffset(0)]
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 56)]
        public byte[] ch;

        [FieldOffset(0)]
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public float[] value;
    }

    /// <summary>
    /// Here both views span the same 12 bytes: 12 single bytes, or 3 four-byte ints, so ch[0] to
    /// ch[3] cover the same memory as value[0].
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct Char2I
    {
        [FieldOffset(0)]
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] ch;

        [FieldOffset(0)]
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public int[] value;
    }

    /// <summary>
    /// Implicit values 0, 1 and 2; WAITING_SYNCHEAD is 0, so a default-initialized state starts at
    /// WAITING_SYNCHEAD.
    /// </summary>
    public enum DECODESTATES : int
    {
        WAITING_SYNCHEAD,
        INSIDE_DATA_PACKET,
        END_DATA_PACKET
    };

    /// <summary>
    /// Mixes double vectors with four-byte members; under sequential layout each double-based
    /// member is 8-byte aligned, so padding may sit after the four-byte fields before it.
    /// </summary>
    public struct DTCKESSENTIALDATA
    {
        public int HeartBeat;
        public TRACKEROPMODE Mode;
        public D_VECTOR4 CurPos;
        public D_VECTOR4 BasePhoto;
        public D_VECTOR4 TgPhoto;
        public double Laser;
        public D_VECTOR2 BaseTilt;
        public D_VECTOR2 TgTilt;
        public float airTemp;
        public float airPressure;
        public float airHumidity;
        /// <summary>
        /// Three floats inline, 12 bytes, at the end of the struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] materialTemp;
    };

    public struct DUAL_LEVEL
    {
        public float level_x;
        public float level_y;
    };

    /// <summary>
    /// D_VECTOR10, D_VECTOR11 and D_VECTOR16 begin with the same eleven fields of the same types in
    /// the same order, so those fields sit at the same offsets in all three. D_VECTOR11 appends
    /// FrameCounter, and D_VECTOR16 inserts five doubles before its FrameCounter.
    /// </summary>
    public struct D_VECTOR10
    {
        public double x;
        public double y;
        public double z;
        public double a;
        public double b;
        public double c;
        public double roll;
        public double yaw;
        /// <summary>
        /// After the eight doubles, 64 bytes, the two 32-bit timestamps start at offset 64 and 68,
        /// and matched follows at 72.
        /// </summary>
        public UInt32 TCKTS;
        public UInt32 IPTS;
        public int matched;
    };

    public struct D_VECTOR11
    {
        public double x;
        public double y;
        public double z;
        public double a;
        public double b;
        public double c;
        public double roll;
        public double yaw;
        public UInt32 TCKTS;
        public UInt32 IPTS;
        public int matched;
        /// <summary>
        /// FrameCounter sits at offset 76, and the total size rounds up from 78 to 80 bytes to keep
        /// the 8-byte alignment of the doubles.
        /// </summary>
        public UInt16 FrameCounter;
    };

    public struct D_VECTOR16
    {
        public double x;
        public double y;
        public double z;
        public double a;
        public double b;
        public double c;
        public double roll;
        public double yaw;
        public UInt32 TCKTS;
        public UInt32 IPTS;
        public int matched;
        /// <summary>
        /// Laccx starts at offset 80, not 76, because a double needs 8-byte alignment after the
        /// four-byte matched field.
        /// </summary>
        public double Laccx;
        public double Laccy;
        public double Laccz;
        public double LatchPitch;
        public double LatchYaw;
        public UInt16 FrameCounter;
    };

    public struct D_VECTOR2
    {
        public double x;
        public double y;
    };

    public struct D_VECTOR3
    {
        public double x;
        public double y;
        public double z;
    };

    public struct D_VECTOR4
    {
        public double x;
        public double y;
        public double z;
        public double w;
    };

    /// <summary>
    /// Like D_VECTOR10 without roll, yaw or matched: six doubles take 48 bytes, then the timestamps
    /// at 48 and 52, for 56 bytes in all.
    /// </summary>
    public struct D_VECTOR8
    {
        public double x;
        public double y;
        public double z;
        public double a;
        public double b;
        public double c;
        public UInt32 TCKTS;
        public UInt32 IPTS;
    };

    /// <summary>
    /// Members are listed out of numeric order, and 0, 2 to 4, 6 and 7 are unused. The calibration
    /// states come in three groups of five (10 to 14, 15 to 19 and 20 to 24), each running click1,
    /// hold1, click2, hold2, then Off.
    /// </summary>
    public enum ENCODER_MODE : int
    {
        Enc_Cal_Off = 14,
        Enc_Cal_click1 = 10,
        Enc_Cal_hold1 = 11,
        Enc_Cal_click2 = 12,
        Enc_Cal_hold2 = 13,
        Enc_Dual = 9,
        Enc_Single = 5,
        Enc_Off = 8,
        Enc_Reset = 1,
        AZ_Enc_Cal_Off = 19,
        AZ_Enc_Cal_click1 = 15,
        AZ_Enc_Cal_hold1 = 16,
        AZ_Enc_Cal_click2 = 17,
        AZ_Enc_Cal_hold2 = 18,
        EL_Enc_Cal_Off = 24,
        EL_Enc_Cal_click1 = 20,
        EL_Enc_Cal_hold1 = 21,
        EL_Enc_Cal_click2 = 22,
        EL_Enc_Cal_hold2 = 23,
    }

    /// <summary>
    /// The eight one-byte readings fill offsets 0 to 7, so ELDiff starts at 8 with no padding.
    /// </summary>
    public struct ENC_VECTOR
    {
        public byte ElR1Sine, ElR1Cos,
        ElR2Sine, ElR2Cos,
        AzR1Sine, AzR1Cos,
        AzR2Sine, AzR2Cos;
        public float ELDiff, AZDiff;
    };

    /// <summary>
    /// The two D_VECTOR3 values take 48 bytes and the three status bytes take offsets 48 to 50, so
    /// Laser_Intensity is aligned up to offset 52.
    /// </summary>
    public struct ETHER_DATA
    {
        public D_VECTOR3 TckCoordinate;
        public D_VECTOR3 TgAngles;
        public byte SysStatus;
        public byte TgMode;
        public byte TckStatus;
        public float Laser_Intensity;
    };

    public struct FIFO_INFO
    {
        public UInt32 Captured_Points;
        public UInt32 Retrieved_Points;
    };

    /// <summary>
    /// Field order, types and the one-byte bools must match the native record byte for byte,
    /// including the padding the bools create before the next float.
    /// </summary>
    public struct FIFO_RECORD
    {
        public UInt32 Time_Stamp;
        public OPERATION_MODE Operation_Mode;
        public float Laser_Distance;
        public float Current_Position_AZ;
        public float Current_Position_EL;
        public float Current_Position_X;
        public float Current_Position_Y;
        public float Current_Position_Z;
        public float Level_X;
        public float Level_Y;
        /// <summary>
        /// Three U1 bools in a row take three bytes; the float after them is 4-byte aligned, so
        /// padding bytes may be inserted after ErrorInfo.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool LevelX_OverLimit;
        [MarshalAs(UnmanagedType.U1)]
        public bool LevelY_OverLimit;
        [MarshalAs(UnmanagedType.U1)]
        public bool ErrorInfo;
        public float ADM_Distance;
        public float ADM_LaserIntensity;
        public float ADM_TubeIntensity;
        public float ADM_Temperature1;
        public float ADM_Temperature2;
        public float ADM_TubeTemperature;
        public float AirPressure;
        public float AirTemperature;
        /// <summary>
        /// Probe_Attitude starts a run of double-based vectors, so it is aligned to 8 bytes and
        /// padding may precede it.
        /// </summary>
        public D_VECTOR3 Probe_Attitude;
        public D_VECTOR4 PhotoReading;
        public D_VECTOR3 ProbeTip_Position;
        public float TgPos_AZ;
        public float TgPos_EL;
        [MarshalAs(UnmanagedType.U1)]
        public bool TGLevelX_OverLimit;
        [MarshalAs(UnmanagedType.U1)]
        public bool TGLevelY_OverLimit;
        public float NormalVec_I;
        public float NormalVec_J;
        public float NormalVec_K;
        /// <summary>
        /// Status is two bytes and TgTilt_X after it is 4-byte aligned, so two padding bytes follow
        /// when Status starts on a 4-byte boundary.
        /// </summary>
        public Int16 Status;
        public float TgTilt_X;
        public float TgTilt_Y;
        public Int32 ProbeTS;
    };

    public struct FVECTOR6
    {
        public float x;
        public float y;
        public float z;
        public float w;
        public float a;
        public float b;
    };
    public struct F_PHOTO3
    {
        public float Intensity;
        public float Distance_x;
        public float Distance_y;
    };

    public struct F_PHOTO4
    {
        public float Intensity_x;
        public float Intensity_y;
        public float Distance_x;
        public float Distance_y;
    };

    public struct F_VECTOR2
    {
        public float x;
        public float y;
    };

    public struct F_VECTOR3
    {
        public float x;
        public float y;
        public float z;
    };
    public struct F_VECTOR4
    {
        public float x;
        public float y;
        public float z;
        public float w;
    };

    /// <summary>
    /// Union of a float and an int over the same four bytes: writing _gdFloat = 1.0f and reading
    /// _gdInt gives 1065353216, the IEEE 754 bit pattern, not 1.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct GDATCAP_TYPE
    {
        [FieldOffset(0)]
        public float _gdFloat;
        [FieldOffset(0)]
        public int _gdInt;
    }

    public struct HDPARAMS
    {
        public float AQBOffX;
        public float AQBOffY;
        public float PathErrHi;
        public float PathErrLo;
    }

    /// <summary>
    /// Implicit values 0 to 5, with INNOVO_OFF as 0.
    /// </summary>
    public enum INNOVO_CAMERA_MODE : int
    {
        INNOVO_OFF,
        SINGLE_SMR_ON,
        MULTI_SMR_ON,
        MANUAL_SMR_MODE_ON,
        INNOVO_CALIB_ON,
        VIDEO_MODE_ON
    };

    /// <summary>
    /// Implicit values 0 to 5, so IPLED_ON is 0 and a default-initialized value reads as IPLED_ON.
    /// </summary>
    public enum IPLEDSTATUS : int
    {
        IPLED_ON,
        IPLED_OFF,
        IPLED_TRIGGER,
        IPLED_DATACOLLECTIONEND,
        IPLED_WARNING,
        IPLED_INVALIDDATA
    };

    /// <summary>
    /// BUTTON_UNDEFINED is pinned to -1 and the rest count on from it: BUTTON_UP 0, BUTTON_DOWN 1,
    /// BUTTON_DCLICKED 2, BUTTON_HOLDING 3.
    /// </summary>
    public enum API_IP_BUTTON_STATUS : int
    {
        BUTTON_UNDEFINED = -1,
        BUTTON_UP,
        BUTTON_DOWN,
        BUTTON_DCLICKED,
        BUTTON_HOLDING
    }

    /// <summary>
    /// The six uints take offsets 0 to 23, the floats 24 to 31 and the two shorts 32 to 35. The
    /// eleven bytes then fill 36 to 46, so sExpTime lands at 48 after one padding byte.
    /// camFrameCounter ends at 62, and the struct rounds up to 64 bytes.
    /// </summary>
    public struct IPROBE3_DATA
    {
        public uint sProbeTimeStamp;
        public uint sProbeTriggerCounter;
        public uint sT3TriggerCounter;
        public uint sIP2Delay;
        public uint dwRoll;
        public uint dwYaw;
        public float fCentroidX;
        public float fCentroidY;
        public short sIntensity;
        public short sLevel;
        public byte bEncoder;
        public byte bCamera;
        public byte bAuxillary;
        public byte bPower;
        public byte bButton;
        public byte bPICStatus;
        public byte bAQB1;
        public byte bAQB2;
        public byte bAQB3;
        public byte bAQB4;
        public byte bARMFWVersion;
        public short sExpTime;
        public short sPICFWVersion;
        public short sFPGA1Version;
        public short sFPGA2Version;
        public short sFPGA3Version;
        public short camFPGAVersion;
        public UInt16 camFrameCounter;
    };

    /// <summary>
    /// Four uints (16 bytes), ten floats (40 bytes) and two inline F_VECTOR3 values (24 bytes)
    /// reach offset 80. The four status bytes then end the struct at exactly 84 bytes, with no tail
    /// padding.
    /// </summary>
    public struct IPROBE_INFO
    {
        public uint iiSize;
        public uint iiTKTimeStamp;
        public uint irIPTimeStamp;
        public uint iiStatus;
        public float iiPosX;
        public float iiPosY;
        public float iiPosZ;
        public float iiCentroidX;
        public float iiCentroidY;
        public float iiPitch;
        public float iiYaw;
        public float iiRoll;
        public float iiRollEnc;
        public float iiYawEnc;
        public F_VECTOR3 rtTip;
        public F_VECTOR3 rtVector;
        public byte irEncoder;
        public byte irCamera;
        public byte irAuxiliary;
        public byte irPower;
    };

    public struct IPROBE_RAWINFO
    {
        public uint irSize;
        public uint irTKTimeStamp;
        public uint irIPTimeStamp;
        public uint irStatus;
        public uint irRollCounter;
        public uint irYawCounter;
        public float irDistance;
        public float irPosX;
        public float irPosY;
        public float irPosZ;
        public float irIntensity;
        public float irCentroidX;
        public float irCentroidY;
        public float irLevelX;
        public float irLevelY;
        public Int16 irLevelCounter;
        public OPERATION_MODE irOpMode;
        /// <summary>
        /// irDistanceError is a one-byte U1 bool, so it and the five status bytes after it form a
        /// run of six single bytes at the end of the struct.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool irDistanceError;
        public byte irEncoder;
        public byte irCamera;
        public byte irAuxiliary;
        public byte irPower;
        public byte irPCIStatus;
    };

    public struct I_VECTOR2
    {
        public int x;
        public int y;
    };

    public struct I_VECTOR3
    {
        public int x;
        public int y;
        public int z;
    };

    public struct I_VECTOR4
    {
        public int x;
        public int y;
        public int z;
        public int w;
    };
#endregion
}
