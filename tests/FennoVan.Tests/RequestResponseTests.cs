/*
 * Tests request and response over the bus registered in the service container. A published request
 * waits up to its timeout for a responder's answer and yields null when none comes. Both tests are
 * in the Services collection, so xUnit does not run them in parallel with other tests in that
 * collection.
 */
using System;
using FennoVan.Communication.Channel;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging.Services.RequestResponse;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.InversionOfControl;
using Xunit;

namespace FennoVan.Tests
{
    [Collection("Services")]
    public class RequestResponseTests
    {
        /// <summary>
        /// Registers the core and communication types, makes the container the static service
        /// source, and returns the bus that Services now hands out.
        /// </summary>
        private static IBus RegisterBus()
        {
            var container = new FennoVanContainer();
            LanreFen.FennoVan.Core.Ioc.RegisterTypes(container);
            FennoVan.Communication.Ioc.RegisterTypes(container);
            Services.Register(container);
            return Services.Get<IBus>();
        }

        [Fact]
        public void RequestGetsTheResponderAnswer()
        {
            var bus = RegisterBus();
            Assert.IsType<Bus>(bus);
            bus.GetSubscriber().Subscribe<RequestDataItemEvent>(request =>
            {
                // The handler also receives the answer itself, marked IsResponse, and skips it so
                // that it does not answer its own response.
                if (request.IsResponse) return;
                request.Item = new FennoVan.Core.Data.Item { Id = request.ItemId, Name = "answered" };
                request.Respond();
            });

            var id = new BfKey(Guid.NewGuid());
            var response = new RequestDataItemEvent(id).Publish(TimeSpan.FromSeconds(5));

            Assert.NotNull(response);
            Assert.True(response.IsResponse);
            Assert.Equal("answered", response.Item.Name);
        }

        [Fact]
        public void UnansweredRequestTimesOutWithNull()
        {
            RegisterBus();

            var response = new RequestDataItemEvent(new BfKey(Guid.NewGuid())).Publish(TimeSpan.FromMilliseconds(200));

            Assert.Null(response);
        }
    }
}
