// Stand-in for the GeoCOM client SDK's links (GeoComClient: IConnectionInterface, ConnectionInterface, TcpConnection,
// RS232Connection). No wire is driven: the "instrument on the other end" is a SimulatedStation held by the link, so the
// requests the add-in sends are answered from the station's state.
using System;
using System.Collections.Generic;

namespace GeoComClient
{
    public interface IConnectionInterface
    {
        string ServerAddress { get; }
        bool Open();
        void Close();
        int SendCommand(string request);
        int ReceiveResult(out string result);
    }

    public abstract class ConnectionInterface : IConnectionInterface
    {
        private readonly Queue<string> _replies = new Queue<string>();

        /// <summary>The instrument answering on this link.</summary>
        public SimulatedStation Station { get; } = new SimulatedStation();

        public bool IsOpen { get; private set; }
        public abstract string ServerAddress { get; }

        public virtual bool Open()
        {
            // No link is opened: the address only has to be non-blank, where the SDK opens the TCP
            // or serial link here.
            IsOpen = !string.IsNullOrWhiteSpace(ServerAddress);
            return IsOpen;
        }

        public void Close()
        {
            IsOpen = false;
            lock (_replies)
                _replies.Clear();
        }

        /// <summary>Sends one ASCII request line; the few the add-in sends raw ("c" = abort, %R1Q,23817 = scan file name) are answered.</summary>
        public int SendCommand(string request)
        {
            if (!IsOpen || request == null)
                return (int)GeoComTypes.RC.ABORT;
            var line = request.TrimEnd('\r', '\n');
            if (line == "c")
            {
                Station.AbortCurrent();
                return 0;
            }
            if (line.StartsWith("%R1Q,23817:", StringComparison.Ordinal))
            {
                var name = Station.LastScanFileName;
                lock (_replies)
                    _replies.Enqueue(name == null ? "%R1P,0,0:" + (int)GeoComTypes.RC.SCN_E_NOSCAN + "\n"
                                                  : "%R1P,0,0:0,\"" + name.Replace("\\", "\\\\") + "\"\n");
                return 0;
            }
            if (line.StartsWith("%R1Q,9068:", StringComparison.Ordinal))
            {
                lock (_replies)
                    _replies.Enqueue("%R1P,0,0:0," + (int)Station.LossOfLockSearch + "\n");
                return 0;
            }
            if (line.StartsWith("%R1Q,9067:", StringComparison.Ordinal) && int.TryParse(line.Substring(10), out var kind))
            {
                Station.LossOfLockSearch = (GeoComTypes.LossOfLockSearchKind)kind;
                return 0;
            }
            // Any other request is answered NA without being written anywhere, whereas the SDK
            // sends it to the instrument.
            return (int)GeoComTypes.RC.NA;
        }

        public int ReceiveResult(out string result)
        {
            lock (_replies)
            {
                // With nothing queued, the call returns ABORT at once instead of waiting for the
                // instrument's reply.
                if (_replies.Count == 0)
                {
                    result = null;
                    return (int)GeoComTypes.RC.ABORT;
                }
                result = _replies.Dequeue();
            }
            var code = result.Split(':')[1].Split(',')[0];
            return int.Parse(code);
        }
    }

    public class TcpConnection : ConnectionInterface
    {
        private readonly string _address;

        public TcpConnection(string address, int port, bool verbose)
        {
            _address = address;
            Port = port;
        }

        public int Port { get; }
        public override string ServerAddress => _address;
    }

    public class RS232Connection : ConnectionInterface
    {
        public RS232Connection(int port, int baudRate, bool verbose)
        {
            PortNumber = port;
            BaudRate = baudRate;
        }

        public int PortNumber { get; }
        public int BaudRate { get; }
        public override string ServerAddress => "COM" + PortNumber;

        public override bool Open() => PortNumber > 0 && base.Open();
    }
}
