/*
 * Sends trace messages to a single static logger named "ExchangeInteropMethods", which the static
 * field initializer creates once for the class and every call shares.
 */
using System.Runtime.CompilerServices;
using GARSALIA.Logging;

namespace JalriLor
{
    public class MethodLoggerM
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ExchangeInteropMethods");
        public static void Log(string str)
        {
            logger.Trace(str);
        }
    }
}
