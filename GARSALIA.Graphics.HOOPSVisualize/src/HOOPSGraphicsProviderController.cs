/*
 * Exported as a shared System.Composition IGraphicsProviderController that manages one
 * process-wide HOOPS World. OnAppStartup and OnAppShutdown both run under one static lock and
 * check VizWorld, so calling either one again does nothing. Startup creates the world, registers
 * the message handlers when not in a unit test, and sets the Exchange library folder. Shutdown
 * stops, shuts down and disposes each handler, shuts down the event dispatcher, and then disposes
 * the world.
 */
using HPS;
using System;
using System.Diagnostics;
using System.Reflection;
using GARSALIA;
using GARSALIA.Graphics;
using GARSALIA.Logging;
using GARSALIA.Core;
using System.IO;
using System.Composition;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    [Export(typeof(IGraphicsProviderController)), Shared]
    internal class HoopsGraphicsProviderController : IGraphicsProviderController
    {
        /// <summary>
        /// Static, so every instance shares one world. It is null before startup and after
        /// shutdown.
        /// </summary>
        public static World VizWorld { get; private set; }
        /// <summary>
        /// This lock serializes startup and shutdown, so the world is never created and disposed at
        /// the same time.
        /// </summary>
        private static object _vizWorldLock = new object();

        private static HOOPSErrorMessageHandler _hoopsErrorMessageHandler;
        private static HOOPSWarningMessageHandler _hoopsWarningMessageHandler;
        private static HOOPSInformationMessageHandler _hoopsInformationMessageHandler;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSGraphicsProviderController");

        // app start up

        public void OnAppStartup()
        {
            lock (_vizWorldLock)
            {
                if (VizWorld == null)
                {
                    try
                    {
                        VizWorld = new World(HOOPS_LICENSE.KEY);
                        logger.Trace("OnAppStartup: created new world object");

                        // register HOOPS error and other message handlers

                        if (!Globals.InUnitTest)
                        {
                            // The handlers are created only outside unit tests. Only the error
                            // handler subscribes in its constructor, so the trace normally shows
                            // error=True, warn=False, info=False.
                            _hoopsErrorMessageHandler       = new HOOPSErrorMessageHandler();
                            _hoopsWarningMessageHandler     = new HOOPSWarningMessageHandler();
                            _hoopsInformationMessageHandler = new HOOPSInformationMessageHandler();
                            logger.Trace( String.Format (
                                "OnAppStartup: registered HOOPS message handlers, error={0}, warn={1}, info={2}",
                                _hoopsErrorMessageHandler.Active, _hoopsWarningMessageHandler.Active,
                                _hoopsInformationMessageHandler.Active) );
                        }

                        // set up HOOPS Exchange library directory

                        String exchangeLibDirPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "HOOPS Exchange");
                        // The Exchange folder is "HOOPS Exchange" next to this assembly. Example:
                        // an assembly in folder A gives A\HOOPS Exchange.
                        VizWorld.SetExchangeLibraryDirectory(exchangeLibDirPath);
                        logger.Trace("OnAppStartup: set Exchange library directory, " + exchangeLibDirPath);
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and not rethrown. If the failure comes after the
                        // world was created, VizWorld stays set and later startup calls skip
                        // initialization.
                        logger.Error("OnAppStartup: exception during init, " + ex.Message, ex);
                    }
                }
                else
                {
                    logger.Trace("OnAppStartup: world object already created, nothing to do");
                }
            }
        }

        // application shut down

        public void OnAppShutdown()
        {
            // In unit tests shutdown returns at once: the world is kept, and the handlers, which
            // were never created there, are not touched.
            if (Globals.InUnitTest)
            {
                return;
            }

            lock (_vizWorldLock)
            {
                if (VizWorld != null)
                {
                    logger.Trace("OnAppShutdown: disposing of globals");

                    // remove HOOPS error and information message handlers
                    _hoopsErrorMessageHandler.Stop();
                    // Stop clears Active first, so events that arrive while the handler shuts down
                    // return without logging.
                    _hoopsErrorMessageHandler.Shutdown();
                    _hoopsErrorMessageHandler.Dispose();
                    _hoopsErrorMessageHandler = null;

                    _hoopsWarningMessageHandler.Stop();
                    _hoopsWarningMessageHandler.Shutdown();
                    _hoopsWarningMessageHandler.Dispose();
                    _hoopsWarningMessageHandler = null;
                    
                    _hoopsInformationMessageHandler.Stop();
                    _hoopsInformationMessageHandler.Shutdown();
                    _hoopsInformationMessageHandler.Dispose();
                    _hoopsInformationMessageHandler = null;
                
                    logger.Trace("OnAppShutdown: disposed HOOPS message handlers");

                    // shutdown the event distributor
                    HPS.Database.GetEventDispatcher().Shutdown();
                    logger.Trace("OnAppShutdown: shutdown HOOPS event manager");

                    // unset the static world, which effectively disposes of it
                    VizWorld.Dispose();
                    // VizWorld is reset to null so a later OnAppStartup builds a new world and a
                    // repeat OnAppShutdown takes the else branch.
                    VizWorld = null;
                    logger.Trace("OnAppShutdown: disposed world object");
                }
                else
                {
                    logger.Trace("OnAppShutdown: world object already disposed, nothing to do");
                }
            }
        }

    }
}
