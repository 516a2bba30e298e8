/*
 * Tests the bus factory, which picks a bus kind from the first string of its argument array and
 * takes the strings after it as addresses. One test checks which kinds it builds and which it
 * refuses with null. The other test joins an internal bus host and an external bus client on two
 * loopback ports. It then checks that an event published on channel 0 reaches the channel 0
 * subscriber and no subscriber on channel 1.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Common.Logging.Simple;
using FennoVan.API.Common;
using FennoVan.Communication.Channel.Testing;
using FennoVan.Communication.Messaging.Services;
using FennoVan.Communication.ZeroMQ;
using Xunit;

namespace FennoVan.Tests
{
    public class BusFactoryTests
    {
        /// <summary>
        /// Binds a listener to port 0 so the operating system assigns a free port, reads that port
        /// number, then stops the listener so the bus can use the port.
        /// </summary>
        private static string FreeAddress()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "tcp://127.0.0.1:" + port;
        }

        [Fact]
        public void FactoryMakesEachBusKindByName()
        {
            var factory = new BusFactory(new NoOpLogger());
            Assert.IsType<FakeBus>(factory.Create(new[] { "Fake" }));
            Assert.Null(factory.Create(new[] { "Unknown" }));
            Assert.Null(factory.Create(new string[0]));
            // An external bus given a single address yields null, while the same kind given two
            // addresses succeeds and takes the second one as its SubscribeAddress.
            Assert.Null(factory.Create(new[] { "Communication.ZeroMQ.ZMQExternalBus", FreeAddress() }));

            var external = Assert.IsType<ZMQExternalBus>(factory.Create(new[] { "Communication.ZeroMQ.ZMQExternalBus", "tcp://127.0.0.1:1", "tcp://127.0.0.1:2" }));
            Assert.Equal("tcp://127.0.0.1:2", external.SubscribeAddress);
            // Created inside using so the internal bus is disposed as soon as its type is checked.
            using (var internalBus = factory.Create(new[] { "Communication.ZeroMQ.ZMQInternalBus", FreeAddress(), FreeAddress() }))
            {
                Assert.IsType<ZMQInternalBus>(internalBus);
            }
        }

        [Fact]
        public void EventCrossesTheZeroMqBusBetweenTwoEndpoints()
        {
            var factory = new BusFactory(new NoOpLogger());
            // Host and client receive the same two addresses in the same order, so what the client
            // publishes arrives where the host listens.
            string inbound = FreeAddress(), outbound = FreeAddress();
            using (var host = factory.Create(new[] { "Communication.ZeroMQ.ZMQInternalBus", inbound, outbound }))
            using (var client = factory.Create(new[] { "Communication.ZeroMQ.ZMQExternalBus", inbound, outbound }))
            using (var subscriber = host.GetSubscriber(0))
            using (var otherChannel = host.GetSubscriber(1))
            using (var publisher = client.GetPublisher(0))
            {
                var received = new ManualResetEventSlim();
                var exitProcess = 0;
                var onOtherChannel = 0;
                subscriber.Subscribe<ExitEvent>(e => { exitProcess = e.ProcessId; received.Set(); });
                // The channel 1 handler only counts; it must still be zero at the end, because the
                // event is published on channel 0.
                otherChannel.Subscribe<ExitEvent>(e => onOtherChannel++);

                // A new connection takes a moment before it carries messages, so send until heard.
                for (var i = 0; i < 50 && !received.IsSet; i++)
                {
                    publisher.Publish(new ExitEvent(42));
                    received.Wait(100);
                }

                Assert.True(received.IsSet);
                Assert.Equal(42, exitProcess);
                Assert.Equal(0, onOtherChannel);
            }
        }
    }
}
