using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;
using System;

namespace FennoVan.Communication.Messaging.Services.Connection
{
    /// <summary>
    /// Event to be used when connecting/disconnecting plugins.
    /// </summary>
    /// <seealso cref="ServiceEvent" />
    [Serializable]
    public class ConnectPluginEvent : ServiceEvent
    {
        [JsonProperty]
        public bool Connect { get; }

        [JsonProperty]
        public BfKey ItemId { get; }

        /// <summary>
        /// ProcessId defaults to -1 when the caller does not give one.
        /// </summary>
        [JsonProperty]
        public int ProcessId { get; }
        /// <summary>
        /// Unlike the other properties, this one is settable and has no JsonProperty attribute.
        /// </summary>
        public PluginId PluginId { get; set; }

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="itemId">Item id of the plugin to be connected/disconnected.</param>
        /// <param name="pluginId">Enum of the plugin.</param>
        /// <param name="connect">Flag if to connect or disconnect.</param>
        /// <param name="processId">The processId of the machine plugin.</param>
        [JsonConstructor]
        public ConnectPluginEvent(BfKey itemId, PluginId pluginId, bool connect, int processId = -1)
        {
            this.Connect = connect;
            this.ItemId = itemId;
            this.PluginId = pluginId;
            this.ProcessId = processId;
        }
    }
}
