/*
 * Static service locator: Get forwards to whichever provider Register last stored. Until Register
 * is called, the default ServicesTestDouble answers every request with default(T).
 */
using System;

namespace LanreFen.FennoVan.Core.InversionOfControl
{
    public static class Services
    {
        #region Fields

        private static IServiceProvider _provider;

        #endregion

        #region Constructor/Destructor

        static Services()
        {
            _provider = new ServicesTestDouble();
        }

        #endregion

        /// <summary>
        /// Replaces the provider for all later Get calls.
        /// </summary>
        public static void Register(IServiceProvider logger)
        {
            _provider = logger;
        }

        public static T Get<T>()
        {
            return _provider.GetService<T>();
        }

        public static T Get<T>(string key)
        {
            return _provider.GetService<T>(key);
        }
    }
}
