/*
 * Sends HOOPS error, warning and information events to the "HOOPSMessages" logger at the matching
 * level. The base class holds an Active flag set by Start and Stop. Every Handle returns Handled
 * but logs only while Active. Each Subscribe call is kept only when its logging symbol is defined;
 * only the error symbol is defined in this file, and the error constructor calls Subscribe, which
 * sets the handler Active and subscribes it to the event dispatcher.
 */
#define ENABLE_HOOPS_ERROR_MESSAGE_LOGGING

using System;
using System.Diagnostics;
using HPS;
using GARSALIA.Logging;
using EventHandler = HPS.EventHandler;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    // message handler base class

    internal class HOOPSMessageHandler : EventHandler
    {
        /// <summary>
        /// Active is false until Start is called, so a handler that never subscribes logs nothing.
        /// </summary>
        public bool Active { get; private set; }

        public HOOPSMessageHandler() { }

        public void Start()
        {
            Active = true;
        }

        public void Stop()
        {
            Active = false;
        }
    }

    // error message handler

    internal class HOOPSErrorMessageHandler : HOOPSMessageHandler
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSMessages");

        // constructor

        public HOOPSErrorMessageHandler()
        {
            // This call is kept only because ENABLE_HOOPS_ERROR_MESSAGE_LOGGING is defined at the
            // top of the file. Without that symbol the handler would stay inactive and
            // unsubscribed.
            Subscribe();
        }

        // public methods

        public override EventHandler.HandleResult Handle(Event in_event)
        {
            // An inactive handler still returns Handled, but it does not log.
            if (!Active)
            {
                return EventHandler.HandleResult.Handled;
            }
            // The generic event is wrapped as an ErrorEvent to read its code and message.
            var errorEvent = new ErrorEvent(in_event);
            logger.Error(String.Format("code={0}, message={1}", errorEvent.code, errorEvent.message));
            return EventHandler.HandleResult.Handled;
        }

        // private methodss

        [Conditional("ENABLE_HOOPS_ERROR_MESSAGE_LOGGING")]
        private void Subscribe()
        {
            // Start runs before Subscribe, so events delivered right after subscribing are already
            // logged.
            Start();
            Database.GetEventDispatcher().Subscribe(this, HPS.Object.ClassID<ErrorEvent>());
        }
    }

    // warning message handler

    internal class HOOPSWarningMessageHandler : HOOPSMessageHandler
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSMessages");

        // constructor

        public HOOPSWarningMessageHandler() { }

        // public methods

        public override EventHandler.HandleResult Handle(Event in_event)
        {
            if (!Active)
            {
                return EventHandler.HandleResult.Handled;
            }
            // The generic event is wrapped as a WarningEvent to read its code and message, which
            // are logged at Warn level.
            var warningEvent = new WarningEvent(in_event);
            logger.Warn(String.Format("code={0}, message={1}", warningEvent.code, warningEvent.message));
            return EventHandler.HandleResult.Handled;
        }

        // private methodss

        [Conditional("ENABLE_HOOPS_WARNING_MESSAGE_LOGGING")]
        private void Subscribe()
        {
            // This method is kept only when ENABLE_HOOPS_WARNING_MESSAGE_LOGGING is defined; it
            // sets Active before subscribing to warning events.
            Start();
            Database.GetEventDispatcher().Subscribe(this, HPS.Object.ClassID<WarningEvent>());
        }
    }

    // information message handler

    internal class HOOPSInformationMessageHandler : HOOPSMessageHandler
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSMessages");

        // constructor

        public HOOPSInformationMessageHandler() { }

        // public methods

        public override EventHandler.HandleResult Handle(Event in_event)
        {
            if (!Active)
            {
                return EventHandler.HandleResult.Handled;
            }
            // The generic event is wrapped as an InformationEvent, and its code and message are
            // logged at Info level.
            var infoEvent = new InformationEvent(in_event);
            logger.Info(String.Format("code={0}, message={1}", infoEvent.code, infoEvent.message));
            return EventHandler.HandleResult.Handled;
        }

        // private methodss

        [Conditional("ENABLE_HOOPS_INFORMATION_MESSAGE_LOGGING")]
        private void Subscribe()
        {
            // This method is kept only when ENABLE_HOOPS_INFORMATION_MESSAGE_LOGGING is defined;
            // it sets Active before subscribing to information events.
            Start();
            Database.GetEventDispatcher().Subscribe(this, HPS.Object.ClassID<InformationEvent>());
        }
    }

} // namespace GARSALIA.Graphics.HOOPSVisualize
