// Stand-in for the Romer RDS API (Romer.RDS_API.cRDS_API): the client of the RDS server that brokers an arm (Absolute
// arm) or, on a tracker, the LAS line scanner ("Phoenix" wrist). No server runs: Start() connects the client
// to an in-memory RdsServer, which reports its device, probe and pose through the client's callbacks and streams the
// pose while the client is started. A scan is made when the scanner's trigger is pulled (RdsServer.PullTrigger: lines
// over the plane in front of it) or an area scanner takes a tile (RdsServer.ScanTile).
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Romer.RDS_API
{
    public abstract class cRDS_API
    {
        public enum eArmStatus { eArmStatus_Powered, eArmStatus_Found, eArmStatus_Connected }
        public enum eRDSArmType { eUnknown = -1, eAbsoluteArm = 0, ePhoenixWrist = 1 }
        /// <summary>Arm model; the add-in names the model after the text past the first '_'.</summary>
        public enum eArmType { eAT_Absolute6Axis, eAT_Absolute7Axis }
        public enum eProbeType
        {
            eProbeType_Unknown_Tip, eProbeType_TProbe, eProbeType_SMRProbe,
            RDS_PROBE_TYPE_RS2, RDS_PROBE_TYPE_RS3, RDS_PROBE_TYPE_RS4, RDS_PROBE_TYPE_RSS, SG1, SG2, SG3, SVP,
            eRDSPT_RD_TRACKER, eRDSPT_TRIGGER
        }
        /// <summary>Bits of sRDSPosition.EventType.</summary>
        [Flags]
        public enum eRDSEventType : uint
        {
            None = 0, ScanStarting = 1, ScanTriggered = 2, ScanFinished = 4,
            EVENT_BUTTON1_DOWN = 0x10, EVENT_BUTTON1_UP = 0x20, EVENT_BUTTON1_PUSH = 0x40,
            EVENT_BUTTON2_DOWN = 0x100, EVENT_BUTTON2_UP = 0x200, EVENT_BUTTON2_PUSH = 0x400,
            EVENT_BUTTON3_DOWN = 0x1000, EVENT_BUTTON3_UP = 0x2000, EVENT_BUTTON3_PUSH = 0x4000,
            EVENT_ENCODERS_LIMIT = 0x10000, EVENT_TRIGGER = 0x20000
        }
        public enum eRDSSetting { RDS_SETTING_HUD_P2P_DIST_GUIDE }
        public enum eRDSPlaySoundPriority { PlayRDSSoundPriority_High, eRDSPS_NORMAL, RDS_PLAYSOUND_FORCED_NOW, RDS_PLAYSOUND_NOT_QUEUED }
        public enum eRDSSounds { Beep, Connected, Disconnected, Error }
        public enum eRDSControlPanelSection { eRDSControlPanel_Configuration, eRDSCPS_ALL, stages, setup }
        public enum eRDSCalibMethod { eTouchOffIn3D, eRDSCM_KUGEL }

        public struct sRDSArm
        {
            public eArmStatus ArmStatus;
            public byte[] ArmStatusText;
            public eRDSArmType ArmType;
            public eArmType NCAArmType;
            public uint NbAxis;
            /// <summary>Millimetres.</summary>
            public uint Tube1Length;
            public uint Tube2Length;
            public byte[] SerialNumber;
            public byte BatteryLevel;
            /// <summary>Half degrees Celsius (0 and 255: no reading).</summary>
            public byte ExternalTemperature;
        }

        public struct sRDSProbe
        {
            public byte[] Name;
            public byte[] TypeName;
            public eProbeType ProbeType;
            public double BallDiameter;
        }

        public struct sRDSPosition
        {
            public uint EventType;
            public double[] ProbeXYZ;
            public double[] ArmMatrixX;
            public double[] ArmMatrixY;
            public double[] ArmMatrixZ;
            /// <summary>Joint angles in radians from the base, then one entry past the last axis.</summary>
            public double[] Angles;
            /// <summary>1 while button 1, 2, 3 (index 0, 1, 2) is held.</summary>
            public byte[] ButtonsStates;
        }

        public struct sRDSScannerHeader
        {
            public int LineNumber;
            public int PointCount;
        }

        public struct sRDSScannerPoint
        {
            public double[] SystemXYZ;
        }

        /// <summary>A tile's points come column by column: Width columns of Height points.</summary>
        public struct sRDSTileHeader
        {
            public int Width;
            public int Height;
            public uint FrameNumber;
        }

        public struct sRDSTilePoint
        {
            public double[] SystemXYZ;
        }

        private RdsServer _server;
        internal bool Started;

        /// <summary>Whether the server shows its statistics window (kept only).</summary>
        public bool DisplayStats { get; set; }
        public eRDSControlPanelSection? LastControlPanel { get; private set; }
        public eRDSCalibMethod? LastAlignment { get; private set; }
        public int ProbeChecks { get; private set; }

        public abstract void OnServerUp();
        public abstract void OnServerDown();
        public abstract void OnArmReceived(sRDSArm arm);
        public abstract void OnProbeReceived(sRDSProbe probe);
        public abstract void OnPositionReceived(bool bReliablePos, sRDSPosition pos);
        public abstract void OnScannerReceived(sRDSScannerHeader scannerHeader, sRDSScannerPoint[] scannerPoints);
        public virtual void OnTileReceived(sRDSTileHeader tileHeader, sRDSTilePoint[] tilePoints) { }

        /// <summary>Connects to the RDS server and starts its data stream; 0 when the server took the client.</summary>
        public int Start()
        {
            _server = RdsServer.Instance;
            Started = true;
            return _server.Attach(this) ? 0 : -1;
        }

        /// <summary>Stops the data stream; 0 when it was running.</summary>
        public int Stop()
        {
            bool was = Started;
            Started = false;
            return was ? 0 : -1;
        }

        public void RemoveFromServer()
        {
            Started = false;
            _server?.Detach(this);
            _server = null;
        }

        /// <summary>Asks the server for the device's current pose (answered through OnPositionReceived).</summary>
        public void GetProbeData() => _server?.SendPose(this, eRDSEventType.None);

        public void PlaySound(uint frequency, uint duration, uint volume, eRDSPlaySoundPriority priority) => _server?.Sounds.Add(frequency);
        public void PlayMelody(eRDSSounds melody) => _server?.Sounds.Add((uint)melody);
        public void DisplaySettings(eRDSControlPanelSection section) => LastControlPanel = section;
        public void RunProbeAlignment(eRDSCalibMethod method) => LastAlignment = method;
        public void RunProbeCheck() => ProbeChecks++;

        public static string ByteArrayToString(byte[] bytes)
        {
            if (bytes == null)
                return "";
            int n = Array.IndexOf(bytes, (byte)0);
            return Encoding.ASCII.GetString(bytes, 0, n < 0 ? bytes.Length : n);
        }

        internal static byte[] Bytes(string s) => Encoding.ASCII.GetBytes(s + "\0");
    }

    /// <summary>
    /// The in-memory RDS server and the one device on it: by default the LAS scanner on a tracker (its pose set from
    /// the tracker's reading), or an arm whose pose follows from its joint angles (MoveJoints). The probe's pose is
    /// state (position in millimetres, axes); a trigger pull sweeps scan lines, a tile grabs a grid, over the plane
    /// StandOff millimetres ahead of it along its z axis. Started clients get the pose every PositionPeriodMs.
    /// </summary>
    public class RdsServer
    {
        public static RdsServer Instance { get; set; } = new RdsServer();

        private readonly List<cRDS_API> _clients = new List<cRDS_API>();
        /// <summary>One packet group (a pose and its scan line) at a time, so streamed poses never split them.</summary>
        private readonly object _send = new object();
        private Timer _stream;
        private uint _frame;

        public cRDS_API.eRDSArmType ArmType { get; set; } = cRDS_API.eRDSArmType.ePhoenixWrist;
        public cRDS_API.eArmType Model { get; set; }
        public cRDS_API.eArmStatus Status { get; set; } = cRDS_API.eArmStatus.eArmStatus_Connected;
        public string SerialNumber { get; set; } = "LAS-0001";
        public byte BatteryLevel { get; set; } = 100;
        /// <summary>Degrees Celsius; null when the device has no sensor.</summary>
        public double? TemperatureC { get; set; } = 20;
        public uint Tube1Length { get; set; }
        public uint Tube2Length { get; set; }
        /// <summary>From the last joint to the probe's centre, millimetres.</summary>
        public double ProbeLength { get; set; }
        /// <summary>The mounted probe (reported on connection and when changed), or none.</summary>
        public cRDS_API.sRDSProbe? Probe { get; private set; }
        public double[] Angles { get; private set; } = new double[0];
        public byte[] Buttons { get; } = new byte[3];
        public int PositionPeriodMs { get; set; } = 20;

        public double[] Position { get; set; } = { 2000, 0, 0 };
        public double[] AxisX { get; set; } = { 0, 1, 0 };
        public double[] AxisY { get; set; } = { 0, 0, 1 };
        public double[] AxisZ { get; set; } = { 1, 0, 0 };
        public double StandOff { get; set; } = 200;
        public List<uint> Sounds { get; } = new List<uint>();

        internal bool Attach(cRDS_API client)
        {
            lock (_clients)
            {
                if (!_clients.Contains(client))
                    _clients.Add(client);
                if (_stream == null)
                    _stream = new Timer(_ => Stream(), null, PositionPeriodMs, PositionPeriodMs);
            }
            ThreadPool.QueueUserWorkItem(_ =>
            {
                lock (_send)
                {
                    client.OnServerUp();
                    client.OnArmReceived(Arm());
                    if (Probe.HasValue)
                        client.OnProbeReceived(Probe.Value);
                }
            });
            return true;
        }

        internal void Detach(cRDS_API client)
        {
            bool removed;
            lock (_clients)
            {
                removed = _clients.Remove(client);
                if (_clients.Count == 0)
                {
                    _stream?.Dispose();
                    _stream = null;
                }
            }
            if (removed)
                lock (_send)
                    client.OnServerDown();
        }

        private cRDS_API[] Clients()
        {
            lock (_clients)
                return _clients.ToArray();
        }

        private cRDS_API.sRDSArm Arm() => new cRDS_API.sRDSArm
        {
            ArmStatus = Status,
            ArmStatusText = cRDS_API.Bytes(Status.ToString()),
            ArmType = ArmType,
            NCAArmType = Model,
            NbAxis = (uint)Angles.Length,
            Tube1Length = Tube1Length,
            Tube2Length = Tube2Length,
            SerialNumber = cRDS_API.Bytes(SerialNumber),
            BatteryLevel = BatteryLevel,
            ExternalTemperature = TemperatureC.HasValue ? (byte)Math.Round(TemperatureC.Value * 2) : (byte)255
        };

        /// <summary>A tick that finds a packet group still going is dropped, so no pool thread waits on it.</summary>
        private void Stream()
        {
            if (!Monitor.TryEnter(_send))
                return;
            try
            {
                foreach (var client in Clients())
                    if (client.Started)
                        SendPose(client, cRDS_API.eRDSEventType.None);
            }
            finally
            {
                Monitor.Exit(_send);
            }
        }

        internal void SendPose(cRDS_API client, cRDS_API.eRDSEventType events)
        {
            lock (_send)
                client.OnPositionReceived(true, new cRDS_API.sRDSPosition
                {
                    EventType = (uint)events,
                    ProbeXYZ = (double[])Position.Clone(),
                    ArmMatrixX = (double[])AxisX.Clone(),
                    ArmMatrixY = (double[])AxisY.Clone(),
                    ArmMatrixZ = (double[])AxisZ.Clone(),
                    Angles = AnglesAndSpare(),
                    ButtonsStates = (byte[])Buttons.Clone()
                });
        }

        /// <summary>The joint angles and the entry past the last axis (no encoder behind it: 0).</summary>
        private double[] AnglesAndSpare()
        {
            var angles = new double[Angles.Length + 1];
            Angles.CopyTo(angles, 0);
            return angles;
        }

        /// <summary>
        /// Moves the arm to the joint angles (radians, base first; one per axis). Even joints (0, 2, ...) swivel about
        /// the link's z axis, odd ones hinge about its y axis; tube 1 follows joint 1, tube 2 joint 3, the probe the
        /// last joint, each along the link's z axis. The probe's axes are the last link's.
        /// </summary>
        public void MoveJoints(params double[] radians)
        {
            var r = new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
            var p = new double[3];
            for (int j = 0; j < radians.Length; j++)
            {
                double c = Math.Cos(radians[j]), s = Math.Sin(radians[j]);
                var turn = j % 2 == 0 ? new double[,] { { c, -s, 0 }, { s, c, 0 }, { 0, 0, 1 } }
                                      : new double[,] { { c, 0, s }, { 0, 1, 0 }, { -s, 0, c } };
                var next = new double[3, 3];
                for (int a = 0; a < 3; a++)
                    for (int b = 0; b < 3; b++)
                        for (int k = 0; k < 3; k++)
                            next[a, b] += r[a, k] * turn[k, b];
                r = next;
                double length = (j == 1 ? Tube1Length : 0) + (j == 3 ? Tube2Length : 0) + (j == radians.Length - 1 ? ProbeLength : 0);
                for (int a = 0; a < 3; a++)
                    p[a] += r[a, 2] * length;
            }
            lock (_send)
            {
                Angles = (double[])radians.Clone();
                Position = p;
                AxisX = new[] { r[0, 0], r[1, 0], r[2, 0] };
                AxisY = new[] { r[0, 1], r[1, 1], r[2, 1] };
                AxisZ = new[] { r[0, 2], r[1, 2], r[2, 2] };
            }
        }

        /// <summary>The operator mounts another probe (or scanner) on the arm.</summary>
        public void Mount(string name, cRDS_API.eProbeType type, double ballDiameter)
        {
            var probe = new cRDS_API.sRDSProbe { Name = cRDS_API.Bytes(name), TypeName = cRDS_API.Bytes(type.ToString()), ProbeType = type, BallDiameter = ballDiameter };
            Probe = probe;
            foreach (var client in Clients())
                lock (_send)
                    client.OnProbeReceived(probe);
        }

        private static readonly cRDS_API.eRDSEventType[] Down = { cRDS_API.eRDSEventType.EVENT_BUTTON1_DOWN, cRDS_API.eRDSEventType.EVENT_BUTTON2_DOWN, cRDS_API.eRDSEventType.EVENT_BUTTON3_DOWN };
        private static readonly cRDS_API.eRDSEventType[] Up = { cRDS_API.eRDSEventType.EVENT_BUTTON1_UP, cRDS_API.eRDSEventType.EVENT_BUTTON2_UP, cRDS_API.eRDSEventType.EVENT_BUTTON3_UP };

        /// <summary>The operator presses (down) or lets go of (up) arm button 1, 2 or 3.</summary>
        public void Button(int number, bool down)
        {
            Buttons[number - 1] = (byte)(down ? 1 : 0);
            foreach (var client in Clients())
                SendPose(client, down ? Down[number - 1] : Up[number - 1]);
        }

        private double[] Ahead(double u, double v)
        {
            var p = new double[3];
            for (int k = 0; k < 3; k++)
                p[k] = Position[k] + AxisZ[k] * StandOff + AxisX[k] * u + AxisY[k] * v;
            return p;
        }

        /// <summary>
        /// The operator pulls the scanner's trigger for a sweep: `lines` lines of `pointsPerLine` points, the line
        /// spread `lineWidth` mm along the scanner's x axis, successive lines `lineSpacing` mm apart along its y axis.
        /// </summary>
        public void PullTrigger(int lines, int pointsPerLine, double lineWidth, double lineSpacing)
        {
            foreach (var client in Clients())
                lock (_send)
                {
                    SendPose(client, cRDS_API.eRDSEventType.ScanStarting | cRDS_API.eRDSEventType.ScanTriggered);
                    for (int l = 0; l < lines; l++)
                    {
                        var points = new cRDS_API.sRDSScannerPoint[pointsPerLine];
                        for (int i = 0; i < pointsPerLine; i++)
                        {
                            double u = pointsPerLine > 1 ? (i / (double)(pointsPerLine - 1) - 0.5) * lineWidth : 0;
                            points[i] = new cRDS_API.sRDSScannerPoint { SystemXYZ = Ahead(u, l * lineSpacing) };
                        }
                        SendPose(client, cRDS_API.eRDSEventType.ScanTriggered);
                        client.OnScannerReceived(new cRDS_API.sRDSScannerHeader { LineNumber = l, PointCount = pointsPerLine }, points);
                    }
                    SendPose(client, cRDS_API.eRDSEventType.ScanFinished);
                }
        }

        /// <summary>
        /// An area scanner grabs a tile: `width` columns along its x axis by `height` rows along its y axis, `spacing`
        /// mm apart and centred on its axis; frames are numbered from 1.
        /// </summary>
        public void ScanTile(int width, int height, double spacing)
        {
            var header = new cRDS_API.sRDSTileHeader { Width = width, Height = height, FrameNumber = ++_frame };
            var points = new cRDS_API.sRDSTilePoint[width * height];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    points[x * height + y] = new cRDS_API.sRDSTilePoint { SystemXYZ = Ahead((x - (width - 1) / 2.0) * spacing, (y - (height - 1) / 2.0) * spacing) };
            foreach (var client in Clients())
                lock (_send)
                    client.OnTileReceived(header, points);
        }
    }

}
