// Stand-in for the FennoVan backend program, which is not part of this build. A plain peer on the
// bus: it answers each PingEvent with a PongEvent, answers a metrology load request with the
// load-finished message, and keeps the items and CAD models the metrology client sends it.
// It holds no licence, so its pong never allows the external metrology component.
using System;
using System.Collections.Concurrent;
using Common.Logging;
using FennoVan.API.Common;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services;
using FennoVan.Communication.Messaging.Services.Metrology;
using FennoVan.Core.Data;
using LanreFen.A2M.API.Messages;
using LanreFen.FennoVan.Core.Data;

namespace FennoVanBackend
{
    public class FennoVanBackend : IDisposable
    {
        private readonly ILog _logger;
        private readonly IBus _bus;
        private readonly IPublisher[] _publishers;
        private readonly ISubscriber _subscriber;

        /// <summary>
        /// busArgs as for BusFactory.Create, e.g. "Communication.ZeroMQ.ZMQInternalBus" followed
        /// by the broker's inbound and outbound addresses on this machine.
        /// </summary>
        public FennoVanBackend(ILog logger, string[] busArgs)
        {
            _logger = logger;
            _bus = new BusFactory(logger).Create(busArgs) ?? throw new ArgumentException("No bus for these arguments.");
            // Channel 1 carries the measured cloud lines, channel 0 everything else.
            _publishers = new[] { _bus.GetPublisher(0), _bus.GetPublisher(1) };
            _subscriber = _bus.GetSubscriber(0);
            _subscriber.Subscribe<PingEvent>(OnPing);
            _subscriber.Subscribe<LoadEvent>(OnLoad);
            _subscriber.Subscribe<MetrologyCreatedEvent>(e => Items[e.Item.Id] = e.Item);
            _subscriber.Subscribe<ItemDeletedEvent>(e => Items.TryRemove(e.Item.Id, out _));
            _subscriber.Subscribe<MetrologyResponseCadEvent>(e => CadModels[e.Item.Id] = e.CadModel);
        }

        /// <summary>Items the metrology side created, by id.</summary>
        public ConcurrentDictionary<BfKey, Item> Items { get; } = new ConcurrentDictionary<BfKey, Item>();

        /// <summary>CAD models the metrology side sent, by CAD primitive id.</summary>
        public ConcurrentDictionary<BfKey, byte[]> CadModels { get; } = new ConcurrentDictionary<BfKey, byte[]>();

        /// <summary>Sends an event as the FennoVan program on the given channel.</summary>
        public void Publish(Event e, int channel = 0)
        {
            e.Sender = SenderComponent.FennoVan;
            _publishers[channel].Publish(e);
        }

        private void OnPing(PingEvent e)
        {
            // No licence here: the pong does not let the external metrology component run.
            var pong = new PongEvent();
            _logger.Info($"Ping from {e.Sender}; Pong: CanRunMetrologyExternalComponent={pong.CanRunMetrologyExternalComponent}");
            Publish(pong);
        }

        private void OnLoad(LoadEvent e)
        {
            if (e.Sender == SenderComponent.Metrology)
                Publish(new BfLoadFinishedEvent());
        }

        public void Dispose()
        {
            _subscriber.Dispose();
            foreach (var publisher in _publishers)
                publisher.Dispose();
            _bus.Dispose();
        }

        /// <summary>
        /// Runs the peer until Ctrl+C, e.g.
        /// FennoVanBackend.exe Communication.ZeroMQ.ZMQInternalBus tcp://127.0.0.1:5556 tcp://127.0.0.1:5557
        /// </summary>
        public static void Main(string[] args)
        {
            var stop = new System.Threading.ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            using (new FennoVanBackend(new Common.Logging.Simple.ConsoleOutLogger("FennoVanBackend", LogLevel.Info, true, false, false, "u", true), args))
                stop.WaitOne();
        }
    }
}
