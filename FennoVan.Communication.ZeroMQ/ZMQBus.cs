using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common.Logging;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging;
using FennoVan.Communication.Messaging.Data;
using LanreFen.FennoVan.Core.Services.Serialization;
using NetMQ;
using NetMQ.Sockets;

namespace FennoVan.Communication.ZeroMQ
{
    /// <summary>
    /// A bus between processes over ZeroMQ (NetMQ). Every process publishes to the broker's
    /// inbound (XSUB) address and subscribes at its outbound (XPUB) address; the broker is run
    /// by the ZMQInternalBus of the hosting process. Each message is three frames: the channel
    /// index (GetPublisher/GetSubscriber index, so a publisher reaches only the subscribers of
    /// its index), the sending bus and the serialized event. The broker hands every message to
    /// every subscriber, the sender's own too: a bus's subscribers skip what its own publishers
    /// sent, so a process hears the others and not itself. Subscribers dispatch on the event's
    /// exact type, on their own receiving thread.
    /// </summary>
    public abstract class ZMQBus : IBus
    {
        protected ZMQBus(ISerializer serializer, ILog logger)
        {
            Serializer = serializer;
            Logger = logger;
        }

        protected ISerializer Serializer { get; }
        protected ILog Logger { get; }

        /// <summary>Names this bus in the messages its publishers send.</summary>
        internal string Origin { get; } = Guid.NewGuid().ToString("N");

        /// <summary>Address publishers connect to.</summary>
        public string PublishAddress { get; protected set; }

        /// <summary>Address subscribers connect to.</summary>
        public string SubscribeAddress { get; protected set; }

        public abstract void Initialize(params string[] args);

        public IPublisher GetPublisher(int index = 0)
        {
            return new ZMQPublisher(this, index);
        }

        public ISubscriber GetSubscriber(int index = 0)
        {
            return new ZMQSubscriber(this, index);
        }

        public virtual void Dispose()
        {
        }

        internal string Serialize(Event data)
        {
            if (!Serializer.TrySerialize(data, out var message))
                throw new InvalidOperationException($"Cannot serialize {data.GetType().Name}.");
            return message;
        }

        internal Event Deserialize(string message)
        {
            return Serializer.TryDeserialize(message, out Event data) ? data : null;
        }

        internal void LogError(string text, Exception e)
        {
            Logger?.Error(text, e);
        }
    }

    /// <summary>
    /// Bus of a process that joins a running broker. Initialize takes the broker's inbound and
    /// outbound addresses, e.g. "tcp://127.0.0.1:5556" "tcp://127.0.0.1:5557".
    /// </summary>
    public class ZMQExternalBus : ZMQBus
    {
        public ZMQExternalBus(ISerializer serializer, ILog logger) : base(serializer, logger)
        {
        }

        public override void Initialize(params string[] args)
        {
            if (args == null || args.Length < 2)
                throw new ArgumentException("The external bus needs the broker's publish and subscribe addresses.");
            PublishAddress = args[0];
            SubscribeAddress = args[1];
        }
    }

    /// <summary>
    /// Bus of the hosting process: runs the broker (an XSUB/XPUB proxy) bound to the inbound and
    /// outbound addresses given to Initialize (default "tcp://127.0.0.1:5556" and
    /// "tcp://127.0.0.1:5557"), and connects its own publishers and subscribers to it.
    /// </summary>
    public class ZMQInternalBus : ZMQBus
    {
        public const string DefaultPublishAddress = "tcp://127.0.0.1:5556";
        public const string DefaultSubscribeAddress = "tcp://127.0.0.1:5557";

        private XSubscriberSocket _inbound;
        private XPublisherSocket _outbound;
        private NetMQPoller _poller;
        private Proxy _proxy;

        public ZMQInternalBus(ISerializer serializer, ILog logger) : base(serializer, logger)
        {
        }

        public override void Initialize(params string[] args)
        {
            PublishAddress = args != null && args.Length > 0 ? args[0] : DefaultPublishAddress;
            SubscribeAddress = args != null && args.Length > 1 ? args[1] : DefaultSubscribeAddress;

            _inbound = new XSubscriberSocket();
            _outbound = new XPublisherSocket();
            _inbound.Bind(PublishAddress);
            _outbound.Bind(SubscribeAddress);
            _poller = new NetMQPoller { _inbound, _outbound };
            _proxy = new Proxy(_inbound, _outbound, null, _poller);
            _proxy.Start();
            _poller.RunAsync();
        }

        public override void Dispose()
        {
            _poller?.Stop();
            _proxy?.Stop();
            _poller?.Dispose();
            _inbound?.Dispose();
            _outbound?.Dispose();
            _poller = null;
            _proxy = null;
            _inbound = null;
            _outbound = null;
        }
    }

    /// <summary>
    /// Sends events on one channel. Like the in-process publisher it can hold data events back
    /// and send them as one CompositeEvent on Release; service events always go out at once.
    /// </summary>
    internal sealed class ZMQPublisher : IPublisher
    {
        private readonly ZMQBus _bus;
        private readonly string _topic;
        private readonly object _lock = new object();
        private PublisherSocket _socket;
        private bool _accumulate;
        private List<Event> _accumulatedEvents = new List<Event>();

        public ZMQPublisher(ZMQBus bus, int index)
        {
            _bus = bus;
            _topic = index.ToString();
            Key = bus.PublishAddress + "#" + _topic;
            _socket = new PublisherSocket();
            _socket.Connect(bus.PublishAddress);
        }

        public string Key { get; }

        public void Publish(Event data)
        {
            lock (_lock)
            {
                if (_accumulate && data.Channel == Messaging.Channel.Data)
                {
                    _accumulatedEvents.Add(data);
                    return;
                }
                Send(data);
            }
        }

        public void AccumulateDataEvents()
        {
            lock (_lock)
            {
                _accumulate = true;
            }
        }

        public void Release()
        {
            lock (_lock)
            {
                _accumulate = false;
                var current = _accumulatedEvents;
                _accumulatedEvents = new List<Event>();
                Send(new CompositeEvent(current));
            }
        }

        private void Send(Event data)
        {
            if (_socket == null) throw new ObjectDisposedException(nameof(ZMQPublisher));
            _socket.SendMoreFrame(_topic).SendMoreFrame(_bus.Origin).SendFrame(_bus.Serialize(data));
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _accumulatedEvents = new List<Event>();
                _socket?.Dispose();
                _socket = null;
            }
        }
    }

    /// <summary>
    /// Receives the events of one channel on its own thread, but for those its own bus sent, and
    /// hands each to the callbacks subscribed for its exact type.
    /// </summary>
    internal sealed class ZMQSubscriber : ISubscriber
    {
        private readonly ZMQBus _bus;
        private readonly Dictionary<Type, List<Action<Event>>> _handlers = new Dictionary<Type, List<Action<Event>>>();
        private SubscriberSocket _socket;
        private NetMQPoller _poller;

        public ZMQSubscriber(ZMQBus bus, int index)
        {
            _bus = bus;
            var topic = index.ToString();
            Key = bus.SubscribeAddress + "#" + topic;
            _socket = new SubscriberSocket();
            _socket.Connect(bus.SubscribeAddress);
            _socket.Subscribe(Encoding.UTF8.GetBytes(topic));
            _socket.ReceiveReady += OnReceiveReady;
            _poller = new NetMQPoller { _socket };
            _poller.RunAsync();
        }

        public string Key { get; }

        public void Subscribe<T>(Action<T> callback) where T : Event
        {
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(typeof(T), out var list))
                {
                    list = new List<Action<Event>>();
                    _handlers[typeof(T)] = list;
                }
                list.Add(e => callback((T)e));
            }
        }

        private void OnReceiveReady(object sender, NetMQSocketEventArgs e)
        {
            List<Action<Event>> handlers;
            Event data;
            try
            {
                var frames = e.Socket.ReceiveMultipartStrings();
                if (frames.Count < 3 || frames[1] == _bus.Origin) return;
                data = _bus.Deserialize(frames[2]);
                if (data == null) return;
                lock (_handlers)
                {
                    if (!_handlers.TryGetValue(data.GetType(), out handlers)) return;
                    handlers = handlers.ToList();
                }
            }
            catch (Exception ex)
            {
                _bus.LogError("Receiving an event failed", ex);
                return;
            }
            // A failing handler is logged, so the receiving thread goes on with the next one.
            foreach (var handler in handlers)
            {
                try
                {
                    handler(data);
                }
                catch (Exception ex)
                {
                    _bus.LogError($"Handling {data.GetType().Name} failed", ex);
                }
            }
        }

        public void Dispose()
        {
            lock (_handlers)
            {
                _handlers.Clear();
            }
            _poller?.Stop();
            _poller?.Dispose();
            _socket?.Dispose();
            _poller = null;
            _socket = null;
        }
    }
}
