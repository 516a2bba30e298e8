// Stand-in for the GeoCOM client SDK's type library (GeoComClient.GeoComTypes): the enums, structs and return codes
// the MS50 add-in names. Values are this stand-in's own; only the names come from the callers.
using System;

namespace GeoComClient.GeoComTypes
{
    public enum RC { OK = 0, IVPARAM = 2, NA = 5, ABORT = 8, TMC_NO_DIST = 1285, TPS_CALC_STARTED = 1290, SCN_E_ACTIVE = 13001, SCN_E_NOSCAN = 13002, FTR_INVALIDINPUT = 13021, AUT_NO_TARGET = 8710 }

    /// <summary>What the instrument does when it loses the lock on a prism (raw requests 9068 get / 9067 set).</summary>
    public enum LossOfLockSearchKind { Disabled = 0, Search = 1, PowerSearch = 2 }
    public enum ON_OFF_TYPE { OFF = 0, ON = 1 }
    public enum TMC_FACE { TMC_FACE_1 = 0, TMC_FACE_2 = 1 }
    public enum TMC_INCLINE_PRG { TMC_MEA_INC = 0, TMC_AUTO_INC = 1, TMC_PLANE_INC = 2, TMC_USE_TILT = 3 }
    public enum TMC_MEASURE_PRG { TMC_STOP = 0, TMC_DEF_DIST = 1, TMC_CLEAR = 3, TMC_SIGNAL = 4, TMC_DEFINE_DIST = 6, TMC_RTRK_DIST = 8, TMC_RED_TRK_DIST = 10, TMC_LONG_DIST = 11 }
    public enum AUT_POSMODE { AUT_NORMAL = 0, AUT_PRECISE = 1 }
    public enum AUT_ATRMODE { AUT_POSITION = 0, AUT_TARGET = 1 }
    public enum BAP_TARGET_TYPE { BAP_PRISM = 0, BAP_REFLESS = 1, BAP_TARGET_DEFAULT = 2, BAP_TARGET_UNDEF = 3 }
    public enum BAP_BLADETYPE { BLADE_REFLECTOR = 0, BLADE_REFLESS = 1 }
    public enum BAP_USER_MEASPRG
    {
        BAP_SINGLE_REF_STANDARD = 0, BAP_SINGLE_REF_FAST = 1, BAP_SINGLE_REF_PRECISE = 2, BAP_MEAS_RL_FAST = 3,
        BAP_MEAS_LO_STANDARD = 4, BAP_DIST_PRISM_TRK_STANDARD = 5, BAP_LO_DIST_PRISM_TRK_STANDARD = 6
    }
    public enum BAP_PRISMTYPE { BAP_PRISM_ROUND = 0, BAP_PRISM_MINI = 1, BAP_PRISM_TAPE = 2, BAP_PRISM_360 = 3, BAP_PRISM_USER = 7, BAP_PRISM_REFLECTORLESS = 20 }
    public enum BAP_REFLTYPE { BAP_REFL_UNDEF = 0, BAP_REFL_PRISM = 1, BAP_REFL_TAPE = 2 }
    public enum EDM_EGLINTENSITY_TYPE { EDM_OFF = 0, EDM_LOW = 1, EDM_MIDDLE = 2, EDM_HIGH = 3 }
    public enum CSV_POWER_PATH { CSV_CURRENT_POWER = 0, CSV_EXTERNAL_POWER = 1, CSV_POWER_BAT = 2 }
    public enum MOT_LOCK_STATUS { MOT_LOCKED_OUT = 0, MOT_LOCKED_IN = 1, MOT_PREDICTION = 2, MOT_LOCKING = 3 }
    public enum COM_TPS_STOP_MODE { COM_TPS_STOP_SHUT_DOWN = 0, COM_TPS_STOP_SLEEP = 1, COM_TPS_STOP_OFF = 2 }
    public enum TPS_REFLESS_CLASS { TPS_REFLESS_NONE = 0, TPS_REFLESS_R100 = 1, TPS_REFLESS_R300 = 2, TPS_REFLESS_R400 = 3, TPS_REFLESS_R1000 = 4, TPS_REFLESS_R30 = 5 }
    public enum TPS_DEVICE_CLASS
    {
        TPS_CLASS_TPS1000, TPS_CLASS_TPS1001, TPS_CLASS_TPS1002, TPS_CLASS_TPS1003, TPS_CLASS_TPS1100, TPS_CLASS_TPS1100_LITE,
        TPS_CLASS_TPS1101_LITE, TPS_CLASS_TPS1102_LITE, TPS_CLASS_TPS1103_LITE, TPS_CLASS_TPS1500, TPS_CLASS_TDRA6000,
        TPS_CLASS_TS16, TPS_CLASS_TS60, TPS_CLASS_MS50, TPS_CLASS_MS60
    }
    [Flags]
    public enum TPS_DEVICE_ENUM
    {
        TPS_DEVICE_T = 0, TPS_DEVICE_MOT = 0x4, TPS_DEVICE_ATR = 0x8, TPS_DEVICE_EGL = 0x10, TPS_DEVICE_AUTOCOLLI = 0x40,
        TPS_DEVICE_LPNT = 0x80, TPS_DEVICE_RLC = 0x100, TPS_DEVICE_SL = 0x1000, TPS_DEVICE_POWERSEARCH = 0x2000
    }
    public enum SCN_SCAN_DEF_TYPE { SCN_DEF_REG = 0, SCN_DEF_HZ = 1, SCN_DEF_V = 2 }
    public enum SCN_MEMORY_TYPE { SCN_INTMEMORY = 0, SCN_SDCARD = 1 }
    public enum SCN_SCAN_RATE_TYPE { SCANRATE_ADAPTIVE = 0, SCANRATE_1_200 = 1, SCANRATE_1_400 = 2, SCANRATE_1_000_800 = 3 }
    public enum SCN_SCAN_MODE_TYPE { X_INCR_SCANPTS = 0, Y_INCR_SCANPTS = 1 }
    public enum FTR_DEVICETYPE { INTERNAL = 0, MEMCARD = 1 }
    public enum FTR_FILETYPE { FTR_FILETYPE_UNKNOWN = 0, FTR_FILETYPE_ROCEXEFORMAT = 200 }
    public enum CAM_ID_TYPE { CAM_ID_OVC = 0, CAM_ID_OAC = 1 }
    public enum CAM_RESOLUTION_TYPE { CAM_RES_2560x1920 = 0, CAM_RES_1280x960 = 3, CAM_RES_640x480 = 4, CAM_RES_320x240 = 5 }
    public enum CAM_COMPRESSION_TYPE { CAM_COMP_JPEG = 0, CAM_COMP_RAW = 1 }
    public enum CAM_JPEG_COMPR_QUALITY_TYPE { CAM_JPEG_STANDARD = 0, CAM_JPEG_BEST = 1, CAM_JPEG_IGNORE = 2 }

    public struct TMC_HZ_V_ANG { public double dHz; public double dV; }
    public struct TMC_STATION { public double dE0; public double dN0; public double dH0; public double dHi; }
    public struct AUT_SEARCH_SPIRAL { public double dRangeHz; public double dRangeV; }
    public struct AUT_SEARCH_AREA { public double dCenterHz; public double dCenterV; public double dRangeHz; public double dRangeV; public bool bEnabled; }
    public struct DATE_TYPE { public short Year; public byte Month; public byte Day; }
    public struct TIME_TYPE { public byte Hour; public byte Minute; public byte Second; }
    public struct DATIME { public DATE_TYPE Date; public TIME_TYPE Time; }

    public class TPS_DEVICE
    {
        public TPS_DEVICE_CLASS eClass;
        public TPS_DEVICE_ENUM Type;
    }

    public struct BAP_PRISMDEF { public char[] szName; public double dAddConst; public BAP_REFLTYPE eReflType; }

    public class FTR_BLOCK { public byte[] FTR_BLOCK_val; public uint FTR_BLOCK_len; }
    public class FTR_BLOCK_LARGE { public byte[] FTR_BLOCK_LARGE_val; public uint FTR_BLOCK_LARGE_len; }

    public struct FTR_MODDATE
    {
        public byte Day, Month, Year;
        public FTR_MODDATE(byte day, byte month, byte year) { Day = day; Month = month; Year = year; }
    }
}
