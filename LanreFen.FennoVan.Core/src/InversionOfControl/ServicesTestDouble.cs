/*
 * Provider that ignores type and key and returns default(T): null for reference types, zero for
 * value types.
 */
using System;

namespace LanreFen.FennoVan.Core.InversionOfControl
{
    public class ServicesTestDouble : IServiceProvider
    {
        public T GetService<T>()
        {
            return default(T);
        }

        public T GetService<T>(string key)
        {
            return default(T);
        }
    }
}
