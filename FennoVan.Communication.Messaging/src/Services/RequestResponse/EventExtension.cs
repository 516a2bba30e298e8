/*
 * Extension methods that let a request-response event publish itself and wait for its reply
 * through a new EventAwaiter, or be sent back as the reply.
 */
using System;
using System.Threading;
using FennoVan.Communication.Messaging.Services;
using FennoVan.Communication.Messaging.Services.RequestResponse;
using LanreFen.FennoVan.Core.InversionOfControl;
using FennoVan.Communication.Messaging.Services.Dragging;
using FennoVan.Communication.Channel.Implementation;
using FennoVan.Communication.Channel.Interfaces;

namespace FennoVan.Communication.Messaging.Services.RequestResponse
{
    public static class EventExtension
    {
        public static T Publish<T>(this T rrEvent) where T : RequestResponseEvent
        {
            return new EventAwaiter().Publish(rrEvent);
        }

        public static T Publish<T>(this T rrEvent, TimeSpan timeOut) where T : RequestResponseEvent
        {
            return new EventAwaiter().Publish(rrEvent, timeOut);
        }

        public static T Publish<T>(this T rrEvent, CancellationToken token) where T : RequestResponseEvent
        {
            return new EventAwaiter().Publish(rrEvent, token);
        }

        /// <summary>
        /// Marks the received request as a response and republishes the same object, keeping its
        /// ResponseId so the requester's awaiter matches it. An event already marked as a response
        /// is ignored, so this method does not republish it.
        /// </summary>
        public static void Respond<T>(this T rrEvent) where T : RequestResponseEvent
        {
            if (rrEvent.IsResponse)
            {
                return;
            }

            var publisher =  LanreFen.FennoVan.Core.InversionOfControl.Services.Get<IBus>().GetPublisher(MessageBus.Network);
            rrEvent.IsResponse = true;
            publisher.Publish(rrEvent);
            publisher.Dispose();
        }
    }
}
