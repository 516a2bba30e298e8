/*
 * Turns a network publish into a blocking request and reply. Publish subscribes to the request's
 * type, records its ResponseId, publishes the request and blocks until OnEventArrived sees a
 * response with that id. It then disposes the wait handle, subscriber and publisher and returns
 * the reply, so each instance serves one request.
 */
using System;
using System.Threading;
using FennoVan.Communication.Channel.Implementation;
using FennoVan.Communication.Channel.Interfaces;
using Common.Logging;
using LanreFen.FennoVan.Core.InversionOfControl;
using LanreFen.FennoVan.Core.Threading;

namespace FennoVan.Communication.Messaging.Services.RequestResponse
{
    public class EventAwaiter : IDisposable
    {
        private readonly ISubscriber _subscriber;
        private readonly IPublisher _publisher;
        /// <summary>
        /// Reset before each publish and set only by a matching response.
        /// </summary>
        private readonly ManualResetEventSlim _awaiter = new AsyncWaitHandle(false);
        private Object _response;
        /// <summary>
        /// Correlation id copied from the request; incoming replies are matched against it.
        /// </summary>
        private Guid _expectedResponseId;

        public EventAwaiter()
        {
            var bus = LanreFen.FennoVan.Core.InversionOfControl.Services.Get<IBus>();
            _subscriber = bus.GetSubscriber(MessageBus.Network);
            _publisher = bus.GetPublisher(MessageBus.Network);
        }

        public T Publish<T>(T request, CancellationToken token) where T: RequestResponseEvent
        {
            // Subscribing before publishing means a reply that arrives straight away is not
            // missed.
            _subscriber.Subscribe<T>(OnEventArrived);
            _expectedResponseId = request.ResponseId;

            _awaiter.Reset();
            _publisher.Publish(request);
            // Cancelling the token makes Wait throw OperationCanceledException.
            _awaiter.Wait(token);
            
            Dispose();

            return _response as T;
        }

        public T Publish<T>(T request, TimeSpan timeOut) where T : RequestResponseEvent
        {
            _subscriber.Subscribe<T>(OnEventArrived);
            _expectedResponseId = request.ResponseId;

            _awaiter.Reset();
            _publisher.Publish(request);
            // If the timeout elapses with no matching reply, _response stays null and null is
            // returned.
            _awaiter.Wait(timeOut);

            Dispose();

            return _response as T;
        }

        public T Publish<T>(T request) where T : RequestResponseEvent
        {
            _subscriber.Subscribe<T>(OnEventArrived);
            _expectedResponseId = request.ResponseId;

            _awaiter.Reset();
            _publisher.Publish(request);
            // Waits with no time limit until a matching reply arrives.
            _awaiter.Wait();

            Dispose();

            return _response as T;
        }

        public void Dispose()
        {
            _awaiter?.Dispose();
            _subscriber?.Dispose();
            _publisher?.Dispose();
        }

        /// <summary>
        /// Requests (including this awaiter's own) and replies to other requests share this type,
        /// so anything that is not a response with the expected ResponseId is dropped.
        /// </summary>
        private void OnEventArrived<T>(T response) where T: RequestResponseEvent
        {
            if (!response.IsResponse || response.ResponseId != _expectedResponseId)
            {
                return;
            }

            _response = response;
            _awaiter.Set();
        }
    }
}
