/*
 * Contract that executes an Event and exposes its sender and a Type.
 */
using FennoVan.Communication.Messaging;
using System;

namespace FennoVan.Communication.Channel.Interfaces
{
    public interface IEventInvoker
    {
        void Execute(Event parameter);
        object Sender { get; }
        Type Type { get; }
    }
}
