/*
 * Registers the messaging bus as a singleton in the container, and registers the pub/sub provider
 * with no lifetime argument.
 */
using FennoVan.Communication.Channel;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Processing;
using LanreFen.FennoVan.Core.InversionOfControl;

namespace FennoVan.Communication
{
    public static class Ioc
    {
        public static void RegisterTypes(IFennoVanContainer container)
        {
            container
                .RegisterType<IBus, Bus>(TypeLifeTime.Singleton)
                .RegisterType<IPubSubProvider, PubSubProvider>();
        }
    }
}
