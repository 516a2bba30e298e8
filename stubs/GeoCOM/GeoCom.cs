// Stand-in for the GeoCOM client SDK's request class (GeoComClient.GeoCom): each RPC the MS50 add-in calls, answered
// from the SimulatedStation behind the communication channel. Returns 0 on success, an RC code otherwise.
using System;
using System.Collections.Generic;
using System.Linq;
using GeoComClient.GeoComTypes;

namespace GeoComClient
{
    public class GeoCom
    {
        private ConnectionInterface _channel;
        private string _downloadFile;
        private byte[] _download;
        private int _blockSize;

        public void SetCommunicationChannel(IConnectionInterface channel) => _channel = channel as ConnectionInterface;

        private SimulatedStation S
        {
            get
            {
                if (_channel == null || !_channel.IsOpen || !_channel.Station.PoweredOn)
                    throw new InvalidOperationException("GeoCom: no open communication channel");
                return _channel.Station;
            }
        }

        private int Do(Action<SimulatedStation> a) { if (!Ready) return (int)RC.ABORT; a(S); return 0; }
        private bool Ready => _channel != null && _channel.IsOpen && _channel.Station.PoweredOn;

        // ---- CSV / COM: identity, time, config, power ----
        public int CSV_GetInstrumentNo(out int serial) { serial = Ready ? S.SerialNo : 0; return Ready ? 0 : (int)RC.ABORT; }
        public int CSV_GetInstrumentName(out string name) { name = Ready ? S.Name : null; return Ready ? 0 : (int)RC.ABORT; }
        public int CSV_GetDateTime(out DATIME dt)
        {
            // The PC clock is read, not the instrument's, and dt is filled even when no station is
            // ready.
            var now = DateTime.Now;
            dt = new DATIME { Date = new DATE_TYPE { Year = (short)now.Year, Month = (byte)now.Month, Day = (byte)now.Day }, Time = new TIME_TYPE { Hour = (byte)now.Hour, Minute = (byte)now.Minute, Second = (byte)now.Second } };
            return Ready ? 0 : (int)RC.ABORT;
        }
        public int CSV_GetDeviceConfig(out TPS_DEVICE cfg) { cfg = Ready ? new TPS_DEVICE { eClass = S.Config.eClass, Type = S.Config.Type } : null; return Ready ? 0 : (int)RC.ABORT; }
        public int CSV_GetReflectorlessClass(ref TPS_REFLESS_CLASS cls)
        {
            if (!Ready) return (int)RC.ABORT;
            cls = (S.Config.Type & TPS_DEVICE_ENUM.TPS_DEVICE_RLC) != 0 ? TPS_REFLESS_CLASS.TPS_REFLESS_R1000 : TPS_REFLESS_CLASS.TPS_REFLESS_NONE;
            return 0;
        }
        /// <summary>
        /// These are fixed version numbers whatever the instrument; the real calls report its
        /// firmware.
        /// </summary>
        public int COM_GetSWVersion(out short release, out short version, out short subversion) { release = 5; version = 60; subversion = 0; return Ready ? 0 : (int)RC.ABORT; }
        public int CSV_GetSWVersion2(out short release, out short subLevel, out short development) { release = 5; subLevel = 60; development = 0; return Ready ? 0 : (int)RC.ABORT; }
        public int CSV_CheckPower(ref ushort level, ref CSV_POWER_PATH active, ref CSV_POWER_PATH suggested)
        {
            if (!Ready) return (int)RC.ABORT;
            // These are fixed values; the real call reports the instrument's own battery level and
            // power source.
            level = 80; active = CSV_POWER_PATH.CSV_POWER_BAT; suggested = CSV_POWER_PATH.CSV_POWER_BAT;
            return 0;
        }
        /// <summary>
        /// The stop mode is ignored, so every mode powers the station off.
        /// </summary>
        public int COM_SwitchOffTPS(COM_TPS_STOP_MODE mode) => Do(s => s.PowerOff());

        // ---- TMC: angles, distances, station, face, tilt ----
        public int TMC_GetStation(out TMC_STATION station) { station = Ready ? S.Station : default(TMC_STATION); return Ready ? 0 : (int)RC.ABORT; }
        public int TMC_SetStation(TMC_STATION station) => Do(s => s.Station = station);
        /// <summary>
        /// The incline program is ignored, and the stored angles come back as they were set.
        /// </summary>
        public int TMC_GetAngle5(out TMC_HZ_V_ANG angles, TMC_INCLINE_PRG prg)
        {
            angles = Ready ? new TMC_HZ_V_ANG { dHz = S.Hz, dV = S.V } : default(TMC_HZ_V_ANG);
            return Ready ? 0 : (int)RC.ABORT;
        }
        public int TMC_DoMeasure(TMC_MEASURE_PRG prg, TMC_INCLINE_PRG incline) => Ready ? S.DoMeasure(prg) : (int)RC.ABORT;
        /// <summary>
        /// waitMs and prg are ignored, and the reply is immediate.
        /// </summary>
        public int TMC_GetSimpleMea(int waitMs, out TMC_HZ_V_ANG angles, out double slopeDistance, TMC_INCLINE_PRG prg)
        {
            angles = default(TMC_HZ_V_ANG);
            slopeDistance = 0;
            if (!Ready) return (int)RC.ABORT;
            angles = new TMC_HZ_V_ANG { dHz = S.Hz, dV = S.V };
            if (S.MeasuredDistance == null) return (int)RC.TMC_NO_DIST;
            slopeDistance = S.MeasuredDistance.Value;
            return 0;
        }
        public int TMC_GetFace(ref TMC_FACE face) { if (!Ready) return (int)RC.ABORT; face = S.Face; return 0; }
        public int TMC_GetInclineSwitch(ref ON_OFF_TYPE state) { if (!Ready) return (int)RC.ABORT; state = S.Incline; return 0; }
        public int TMC_SetInclineSwitch(ON_OFF_TYPE state) => Do(s => s.Incline = state);
        public int TMC_GetPrismCorr(ref double constant)
        {
            if (!Ready) return (int)RC.ABORT;
            constant = S.TargetType == BAP_TARGET_TYPE.BAP_REFLESS ? 0.0344 : S.UserPrisms.TryGetValue(S.PrismName ?? "", out var p) ? p.Item1 : 0.0;
            return 0;
        }

        // ---- AUT / AUS: positioning, ATR, lock, search ----
        public int AUT_MakePositioning4(double hz, double v, AUT_POSMODE posMode, AUT_ATRMODE atrMode, bool dummy) => Do(s => { s.Hz = hz; s.V = v; s.DoMeasure(TMC_MEASURE_PRG.TMC_CLEAR); });
        /// <summary>
        /// Only the face flag flips and Hz and V stay as they were, whereas a real face change
        /// turns the telescope half a turn, so both readings change.
        /// </summary>
        public int AUT_ChangeFace4(AUT_POSMODE posMode, AUT_ATRMODE atrMode, bool dummy)
            => Do(s => { s.Face = s.Face == TMC_FACE.TMC_FACE_1 ? TMC_FACE.TMC_FACE_2 : TMC_FACE.TMC_FACE_1; });
        public int AUT_FineAdjust3(double rangeHz, double rangeV, bool dummy) => Search(rangeHz, rangeV);
        public int AUT_Search2(double rangeHz, double rangeV, bool dummy) => Search(rangeHz, rangeV);
        /// <summary>
        /// The ranges are ignored: the search succeeds whenever the station reports a distance
        /// along the telescope, and it never moves the telescope.
        /// </summary>
        private int Search(double rangeHz, double rangeV)
        {
            if (!Ready) return (int)RC.ABORT;
            return S.SlopeDistanceAlongTelescope() > 0 ? 0 : (int)RC.AUT_NO_TARGET;
        }
        public int AUT_LockIn() { if (!Ready) return (int)RC.ABORT; if (S.Lock != ON_OFF_TYPE.ON) return (int)RC.NA; return Search(0, 0); }
        public int AUT_GetUserSpiral(out AUT_SEARCH_SPIRAL spiral) { spiral = Ready ? S.Spiral : default(AUT_SEARCH_SPIRAL); return Ready ? 0 : (int)RC.ABORT; }
        public int AUT_SetSearchArea(AUT_SEARCH_AREA area) => Do(s => s.SearchArea = area);
        public int AUT_GetSearchArea(out AUT_SEARCH_AREA area) { area = Ready ? S.SearchArea : default(AUT_SEARCH_AREA); return Ready ? 0 : (int)RC.ABORT; }
        public int AUT_PS_SearchWindow()
        {
            if (!Ready) return (int)RC.ABORT;
            if (!S.SearchArea.bEnabled) return (int)RC.IVPARAM;
            S.Hz = S.SearchArea.dCenterHz; S.V = S.SearchArea.dCenterV;
            return Search(S.SearchArea.dRangeHz, S.SearchArea.dRangeV);
        }
        /// <summary>
        /// Direction and clearHistory are ignored.
        /// </summary>
        public int AUT_PS_SearchNext(int direction, bool clearHistory) => Search(Math.PI, Math.PI);
        public int AUS_GetUserAtrState(ref ON_OFF_TYPE state) { if (!Ready) return (int)RC.ABORT; state = S.Atr; return 0; }
        public int AUS_SetUserAtrState(ON_OFF_TYPE state) => Do(s => s.Atr = state);
        public int AUS_SetUserLockState(ON_OFF_TYPE state) => Do(s => s.Lock = state);
        public int MOT_ReadLockStatus(ref MOT_LOCK_STATUS status)
        {
            if (!Ready) return (int)RC.ABORT;
            status = S.Lock == ON_OFF_TYPE.ON ? MOT_LOCK_STATUS.MOT_LOCKED_IN : MOT_LOCK_STATUS.MOT_LOCKED_OUT;
            return 0;
        }

        // ---- BAP: target type, programs, prisms ----
        public int BAP_GetTargetType(ref BAP_TARGET_TYPE type) { if (!Ready) return (int)RC.ABORT; type = S.TargetType; return 0; }
        public int BAP_SetTargetType(BAP_TARGET_TYPE type)
        {
            if (!Ready) return (int)RC.ABORT;
            if (type != BAP_TARGET_TYPE.BAP_PRISM && type != BAP_TARGET_TYPE.BAP_REFLESS) return (int)RC.IVPARAM;
            S.TargetType = type;
            return 0;
        }
        public int BAP_SetMeasPrg(BAP_USER_MEASPRG prg) => Do(s => s.MeasPrg = prg);
        public int BAP_GetPrismDef(BAP_PRISMTYPE type, ref BAP_PRISMDEF def)
        {
            if (!Ready) return (int)RC.ABORT;
            if (!Enum.IsDefined(typeof(BAP_PRISMTYPE), type) || type == BAP_PRISMTYPE.BAP_PRISM_USER) return (int)RC.IVPARAM;
            def = new BAP_PRISMDEF
            {
                szName = type.ToString().Replace("BAP_PRISM_", "").ToCharArray(),
                dAddConst = type == BAP_PRISMTYPE.BAP_PRISM_MINI ? 0.0175 : type == BAP_PRISMTYPE.BAP_PRISM_360 ? 0.023 : 0.0,
                eReflType = type == BAP_PRISMTYPE.BAP_PRISM_TAPE ? BAP_REFLTYPE.BAP_REFL_TAPE : BAP_REFLTYPE.BAP_REFL_PRISM
            };
            return 0;
        }
        public int BAP_GetUserPrismDef(string name, ref double constant, ref BAP_REFLTYPE type, ref string creator)
        {
            if (!Ready) return (int)RC.ABORT;
            if (!S.UserPrisms.TryGetValue(name, out var p)) return (int)RC.IVPARAM;
            constant = p.Item1; type = p.Item2; creator = p.Item3;
            return 0;
        }
        public int BAP_SetUserPrismDef(string name, double constant, BAP_REFLTYPE type, string creator)
            => Do(s => s.UserPrisms[name] = Tuple.Create(constant, type, creator));
        public int BAP_SetPrismType2(BAP_PRISMTYPE type, string name)
        {
            if (!Ready) return (int)RC.ABORT;
            if (type == BAP_PRISMTYPE.BAP_PRISM_USER && !S.UserPrisms.ContainsKey(name ?? "")) return (int)RC.IVPARAM;
            S.PrismType = type; S.PrismName = name;
            return 0;
        }

        // ---- EDM ----
        public int EDM_SetEglIntensity(EDM_EGLINTENSITY_TYPE intensity) => Do(s => s.Egl = intensity);
        public int EDM_GetEglIntensity(ref EDM_EGLINTENSITY_TYPE intensity) { if (!Ready) return (int)RC.ABORT; intensity = S.Egl; return 0; }
        public int EDM_Laserpointer(ON_OFF_TYPE state) => Do(s => s.LaserPointer = state);

        // ---- SCN: region scans ----
        public int SCN_CreateScan(SCN_SCAN_DEF_TYPE type, SCN_MEMORY_TYPE memory) => Ready ? S.CreateScan(type, memory) : (int)RC.ABORT;
        public int SCN_AddScanPoint(double hz, double v, double dist) => Ready ? S.AddScanPoint(hz, v, dist) : (int)RC.ABORT;
        public int SCN_SetAngleResolution(double hz, double v) => Ready ? S.SetResolution(hz, v) : (int)RC.ABORT;
        public int SCN_SetMinMaxDist(double min, double max) => Ready ? S.SetMinMax(min, max) : (int)RC.ABORT;
        public int SCN_SetScanRate(SCN_SCAN_RATE_TYPE rate) => Ready ? S.SetRate(rate) : (int)RC.ABORT;
        /// <summary>
        /// The mode is ignored.
        /// </summary>
        public int SCN_SetScanMode(SCN_SCAN_MODE_TYPE mode) => Ready ? 0 : (int)RC.ABORT;
        public int SCN_StartScan() => Ready ? S.StartScan() : (int)RC.ABORT;
        public int SCN_GetScanProgress(out double percent) { percent = 0; return Ready ? S.GetScanProgress(out percent) : (int)RC.ABORT; }
        public int SCN_WaitForScan(int timeoutMs) => Ready ? S.WaitForScan(timeoutMs) : (int)RC.ABORT;
        public int SCN_GetScanResult() => Ready ? S.GetScanResult() : (int)RC.ABORT;
        public int SCN_AbortScan() => Ready ? S.AbortScan() : (int)RC.ABORT;

        // ---- FTR: file download in blocks ----
        public int FTR_AbortDownload() { _download = null; _downloadFile = null; return Ready ? 0 : (int)RC.ABORT; }
        public int FTR_SetupDownload(FTR_DEVICETYPE device, FTR_FILETYPE type, string fileName, ushort blockSize, ref ushort blocks)
        {
            uint n = 0;
            int rc = FTR_SetupDownloadLarge(device, type, fileName, blockSize, ref n);
            blocks = (ushort)n;
            return rc;
        }
        public int FTR_SetupDownloadLarge(FTR_DEVICETYPE device, FTR_FILETYPE type, string fileName, ushort blockSize, ref uint blocks)
        {
            if (!Ready) return (int)RC.ABORT;
            if (blockSize == 0 || fileName == null || !S.Files[device].TryGetValue(fileName, out var data)) return (int)RC.FTR_INVALIDINPUT;
            _download = data; _downloadFile = fileName; _blockSize = blockSize;
            blocks = (uint)((data.Length + blockSize - 1) / blockSize);
            return 0;
        }
        private byte[] Block(uint blockNo)
        {
            int start = (int)(blockNo - 1) * _blockSize;
            if (_download == null || blockNo == 0 || start >= _download.Length) return null;
            return _download.Skip(start).Take(_blockSize).ToArray();
        }
        public int FTR_Download(ushort blockNo, ref FTR_BLOCK block)
        {
            var b = Block(blockNo);
            if (b == null) return (int)RC.FTR_INVALIDINPUT;
            block = new FTR_BLOCK { FTR_BLOCK_val = b, FTR_BLOCK_len = (uint)b.Length };
            return 0;
        }
        public int FTR_DownloadXL(uint blockNo, ref FTR_BLOCK_LARGE block)
        {
            var b = Block(blockNo);
            if (b == null) return (int)RC.FTR_INVALIDINPUT;
            block = new FTR_BLOCK_LARGE { FTR_BLOCK_LARGE_val = b, FTR_BLOCK_LARGE_len = (uint)b.Length };
            return 0;
        }
        /// <summary>Deletes the files whose names match the criteria ('*' at the end matches any rest).</summary>
        public int FTR_Delete(FTR_DEVICETYPE device, FTR_FILETYPE type, FTR_MODDATE date, string criteria, out ushort deleted)
        {
            deleted = 0;
            if (!Ready) return (int)RC.ABORT;
            var files = S.Files[device];
            var prefix = criteria.TrimEnd('*');
            var names = criteria.EndsWith("*") ? files.Keys.Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).ToList()
                                               : files.Keys.Where(k => string.Equals(k, criteria, StringComparison.OrdinalIgnoreCase)).ToList();
            foreach (var n in names)
                files.Remove(n);
            deleted = (ushort)names.Count;
            return 0;
        }

        // ---- CAM: overview camera (no pictures are made; the calls keep the camera state) ----
        public bool CameraOn { get; private set; }
        public bool VideoRunning { get; private set; }
        public string ImageName { get; private set; }
        public int ImagesTaken { get; private set; }
        /// <summary>
        /// Autofocus does nothing here beyond the readiness check.
        /// </summary>
        public int CAM_AF_SingleShotAutofocus() => Ready ? 0 : (int)RC.ABORT;
        public int CAM_StartRemoteVideo(CAM_ID_TYPE id, short frame, short compression) { if (!Ready) return (int)RC.ABORT; VideoRunning = true; return 0; }
        public int CAM_StopRemoteVideo() { if (!Ready) return (int)RC.ABORT; VideoRunning = false; return 0; }
        /// <summary>
        /// The camera settings are ignored.
        /// </summary>
        public int CAM_SetCameraProperties(CAM_ID_TYPE id, CAM_RESOLUTION_TYPE res, CAM_COMPRESSION_TYPE comp, CAM_JPEG_COMPR_QUALITY_TYPE quality) => Ready ? 0 : (int)RC.ABORT;
        public int CAM_IsCameraReady(CAM_ID_TYPE id) => Ready ? 0 : (int)RC.ABORT;
        public int CAM_SetCameraPowerSwitch(CAM_ID_TYPE id, ON_OFF_TYPE state) { if (!Ready) return (int)RC.ABORT; CameraOn = state == ON_OFF_TYPE.ON; return 0; }
        public int CAM_SetActualImageName(CAM_ID_TYPE id, string name, int storage) { if (!Ready) return (int)RC.ABORT; ImageName = name; return 0; }
        public int CAM_TakeImage(CAM_ID_TYPE id) { if (!Ready || !CameraOn || ImageName == null) return (int)RC.NA; ImagesTaken++; return 0; }
    }
}
