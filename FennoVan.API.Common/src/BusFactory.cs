/*
 * Builds a message bus from an argument array. The first element chooses the bus kind, and the
 * remaining elements are passed to that bus's Initialize. Failures return null instead of
 * throwing. The two ZeroMQ kinds get a JSON serializer that shares the factory's logger.
 */
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Channel.Testing;
using FennoVan.Communication.ZeroMQ;
using Common.Logging;

namespace FennoVan.API.Common
{
    public class BusFactory : IBusFactory
    {
        private readonly ILog _logger;

        public BusFactory(ILog logger)
        {
            _logger = logger;
        }

        public IBus Create(string[] args)
        {
            if (args.Length == 0)
            {
                _logger.Error("Cannot create bus. Epected at least 1 argument describing the requested bus type.");
                return null;
            }

            IBus bus;

            string busType = args[0];
            switch (busType)
            {
                case "Communication.ZeroMQ.ZMQExternalBus":
                    // The external bus needs the type name plus at least two further arguments.
                    // With fewer, it returns null without logging.
                    if (args.Length < 3)
                    {
                        return null;
                    }
                    bus = new ZMQExternalBus(new LanreFen.FennoVan.Core.Services.Serialization.JSon.JsonSerializationService(_logger), _logger);
                    break;
                case "Communication.ZeroMQ.ZMQInternalBus":
                    bus = new ZMQInternalBus(new LanreFen.FennoVan.Core.Services.Serialization.JSon.JsonSerializationService(_logger), _logger);
                    break;
                case "Fake":
                    bus = new FakeBus();
                    break;
                default:
                    _logger.Error($"Cannot create bus. Unknown bus type {busType}.");
                    return null;
            }

            // This strips the type name. For example, {"Fake","a","b"} yields busArgs {"a","b"},
            // and a lone type name yields an empty array.
            string[] busArgs = new string[0];
            if (args.Length > 1)
            {
                busArgs = new string[args.Length - 1];

                System.Array.Copy(args, 1, busArgs, 0, busArgs.Length);
            }

            bus.Initialize(busArgs);
            return bus;
        }
    }
}
