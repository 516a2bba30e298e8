/*
 * Dependency container contract that registers type mappings or instances, optionally under a key,
 * and resolves them by generic type, Type or name.
 */
using System;

namespace LanreFen.FennoVan.Core.InversionOfControl
{
    public interface IFennoVanContainer
    {
        /// <summary>
        /// Lifetime defaults to Singleton, and TTo must derive from TFrom; register methods return
        /// the container so calls can be chained.
        /// </summary>
        IFennoVanContainer RegisterType<TFrom, TTo>(TypeLifeTime lifetime = TypeLifeTime.Singleton) where TTo : TFrom;
        IFennoVanContainer RegisterType<TFrom, TTo>(string key, TypeLifeTime lifetime = TypeLifeTime.Singleton) where TTo : TFrom;
        /// <summary>
        /// injectionMembers is a params array, so omitting it yields an empty array.
        /// </summary>
        IFennoVanContainer RegisterType<TFrom, TTo>(TypeLifeTime lifetime = TypeLifeTime.Singleton, params object[] injectionMembers) where TTo : TFrom;
        IFennoVanContainer RegisterType<TFrom, TTo>(string key, TypeLifeTime lifetime = TypeLifeTime.Singleton, params object[] injectionMembers) where TTo : TFrom;
        IFennoVanContainer RegisterInstance<TInterface>(TInterface instance);
        IFennoVanContainer RegisterInstance<TInterface>(string key, TInterface instance);

        TFrom Resolve<TFrom>();
        TFrom Resolve<TFrom>(string key);

        object Resolve(Type type);
        object Resolve(Type type, string name);
    }
}
