// Stand-in for the Romer RDS API (Romer.RDS_API.cRDS_API): the client of the RDS server that brokers an arm or, on a
// tracker, the LAS line scanner ("Phoenix" wrist). No server runs: Start() connects the client to an in-memory
// RdsServer, which reports the scanner and its pose through the client's callbacks. A scan is made when the
// scanner's trigger is pulled (RdsServer.PullTrigger): the scanner sweeps lines over the plane in front of it.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Romer.RDS_API
{
    public abstract class cRDS_API
    {
        public enum eArmStatus { eArmStatus_Unknown, eArmStatus_Powered, eArmStatus_Found, eArmStatus_Connected }
        public enum eRDSArmType { eUnknown = -1, eAbsoluteArm = 0, ePhoenixWrist = 1 }
        public enum eProbeType { eProbeType_Unknown_Tip, eProbeType_Ball, eProbeType_TProbe, eProbeType_SMRProbe, eProbeType_LAS }
        [Flags]
        public enum eRDSEventType : uint { None = 0, ScanStarting = 1, ScanTriggered = 2, ScanFinished = 4, ButtonPressed = 8 }
        public enum eRDSPlaySoundPriority { PlayRDSSoundPriority_Low, PlayRDSSoundPriority_Normal, PlayRDSSoundPriority_High }
        public enum eRDSSounds { Beep, Connected, Disconnected, Error }
        public enum eRDSControlPanelSection { eRDSControlPanel_Configuration, stages, setup }
        public enum eRDSCalibMethod { eTouchOffIn3D, eSphere }

        public struct sRDSArm
        {
            public eArmStatus ArmStatus;
            public byte[] ArmStatusText;
            public eRDSArmType ArmType;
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

        private RdsServer _server;

        /// <summary>Whether the server shows its statistics window (kept only).</summary>
        public bool DisplayStats { get; set; }
        public eRDSControlPanelSection? LastControlPanel { get; private set; }
        public eRDSCalibMethod? LastAlignment { get; private set; }

        public abstract void OnServerUp();
        public abstract void OnServerDown();
        public abstract void OnArmReceived(sRDSArm arm);
        public abstract void OnProbeReceived(sRDSProbe probe);
        public abstract void OnPositionReceived(bool bReliablePos, sRDSPosition pos);
        public abstract void OnScannerReceived(sRDSScannerHeader scannerHeader, sRDSScannerPoint[] scannerPoints);

        /// <summary>Connects to the RDS server; 0 when the server took the client.</summary>
        public int Start()
        {
            _server = RdsServer.Instance;
            return _server.Attach(this) ? 0 : -1;
        }

        public void RemoveFromServer()
        {
            _server?.Detach(this);
            _server = null;
        }

        /// <summary>Asks the server for the scanner's current pose (answered through OnPositionReceived).</summary>
        public void GetProbeData() => _server?.SendPose(this, eRDSEventType.None);

        public void PlaySound(uint frequency, uint duration, uint volume, eRDSPlaySoundPriority priority) => _server?.Sounds.Add(frequency);
        public void PlayMelody(eRDSSounds melody) => _server?.Sounds.Add((uint)melody);
        public void DisplaySettings(eRDSControlPanelSection section) => LastControlPanel = section;
        public void RunProbeAlignment(eRDSCalibMethod method) => LastAlignment = method;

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
    /// The in-memory RDS server with one LAS scanner on a tracker. The scanner's pose is state (position in millimetres,
    /// axes); a trigger pull sweeps scan lines over the plane StandOff millimetres ahead of it along its z axis.
    /// </summary>
    public class RdsServer
    {
        public static RdsServer Instance { get; } = new RdsServer();

        private readonly List<cRDS_API> _clients = new List<cRDS_API>();

        public double[] Position { get; set; } = { 2000, 0, 0 };
        public double[] AxisX { get; set; } = { 0, 1, 0 };
        public double[] AxisY { get; set; } = { 0, 0, 1 };
        public double[] AxisZ { get; set; } = { 1, 0, 0 };
        public double StandOff { get; set; } = 200;
        public List<uint> Sounds { get; } = new List<uint>();

        internal bool Attach(cRDS_API client)
        {
            lock (_clients)
                if (!_clients.Contains(client))
                    _clients.Add(client);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                client.OnServerUp();
                client.OnArmReceived(new cRDS_API.sRDSArm
                {
                    ArmStatus = cRDS_API.eArmStatus.eArmStatus_Connected,
                    ArmStatusText = cRDS_API.Bytes("Connected"),
                    ArmType = cRDS_API.eRDSArmType.ePhoenixWrist,
                    SerialNumber = cRDS_API.Bytes("LAS-0001"),
                    BatteryLevel = 100,
                    ExternalTemperature = 40
                });
            });
            return true;
        }

        internal void Detach(cRDS_API client)
        {
            bool removed;
            lock (_clients)
                removed = _clients.Remove(client);
            if (removed)
                client.OnServerDown();
        }

        private cRDS_API[] Clients()
        {
            lock (_clients)
                return _clients.ToArray();
        }

        internal void SendPose(cRDS_API client, cRDS_API.eRDSEventType events)
        {
            client.OnPositionReceived(true, new cRDS_API.sRDSPosition
            {
                EventType = (uint)events,
                ProbeXYZ = (double[])Position.Clone(),
                ArmMatrixX = (double[])AxisX.Clone(),
                ArmMatrixY = (double[])AxisY.Clone(),
                ArmMatrixZ = (double[])AxisZ.Clone()
            });
        }

        /// <summary>
        /// The operator pulls the scanner's trigger for a sweep: `lines` lines of `pointsPerLine` points, the line
        /// spread `lineWidth` mm along the scanner's x axis, successive lines `lineSpacing` mm apart along its y axis.
        /// </summary>
        public void PullTrigger(int lines, int pointsPerLine, double lineWidth, double lineSpacing)
        {
            foreach (var client in Clients())
            {
                SendPose(client, cRDS_API.eRDSEventType.ScanStarting | cRDS_API.eRDSEventType.ScanTriggered);
                for (int l = 0; l < lines; l++)
                {
                    var points = new cRDS_API.sRDSScannerPoint[pointsPerLine];
                    for (int i = 0; i < pointsPerLine; i++)
                    {
                        double u = pointsPerLine > 1 ? (i / (double)(pointsPerLine - 1) - 0.5) * lineWidth : 0;
                        double v = l * lineSpacing;
                        var p = new double[3];
                        for (int k = 0; k < 3; k++)
                            p[k] = Position[k] + AxisZ[k] * StandOff + AxisX[k] * u + AxisY[k] * v;
                        points[i] = new cRDS_API.sRDSScannerPoint { SystemXYZ = p };
                    }
                    SendPose(client, cRDS_API.eRDSEventType.ScanTriggered);
                    client.OnScannerReceived(new cRDS_API.sRDSScannerHeader { LineNumber = l, PointCount = pointsPerLine }, points);
                }
                SendPose(client, cRDS_API.eRDSEventType.ScanFinished);
            }
        }
    }
}
