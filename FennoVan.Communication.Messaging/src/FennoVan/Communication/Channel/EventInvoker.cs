using System;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging;

namespace FennoVan.Communication.Channel
{
    /// <summary>
    /// Instance of a delegate that will execute an <see cref="Action{TParameter}" />
    /// with a given parameter.
    /// </summary>
    /// <typeparam name="T">The type of the parameter for the <see cref="Action{T}" />.</typeparam>
    public class EventInvoker<T> : IEventInvoker, ISubscriptionToken where T : Event
    {
        private readonly Action<T> _callback;
        private readonly Action<IEventInvoker> _unsubscribeCallback;

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="callback">Action to be executed by this delagate.</param>
        public EventInvoker(Action<T> callback, Action<IEventInvoker> unsubscribeCallback)
        {
            _callback = callback ?? throw new ArgumentException("callback cannot be null");
            _unsubscribeCallback = unsubscribeCallback ?? throw new ArgumentException("unsubscribeCallback cannot be null");
            // Sender is the delegate target, which is null for a static method.
            Sender = callback.Target;
            Type = typeof (T);

        }

        /// <summary>
        /// Executes the callback with the given parameter.
        /// </summary>
        /// <param name="parameter">Parameter to be passed to the callback action.</param>
        public void Execute(Event parameter)
        {
            // The cast holds because the bus stores invokers under typeof(T) and looks them up by
            // the event's exact type.
            _callback((T) parameter);
        }

        public void Unsubscribe()
        {
            _unsubscribeCallback(this);
        }

        public object Sender { get; }
        public Type Type { get; }
    }
}
