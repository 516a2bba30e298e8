/*
 * Creates Common.Logging loggers named after an instance's runtime type full name or after a given
 * string; a null instance throws.
 */
using Common.Logging;

namespace LanreFen.FennoVan.Core.Logging
{
    public static class Logger
    {
        public static ILog Get(object instance)
        {
            return LogManager.GetLogger(instance.GetType().FullName);
        }

        public static ILog Get(string className)
        {
            return LogManager.GetLogger(className);
        }
    }
}
