/*
 * Request for the robot and turntable plugin ids; both lists start empty so the responder can add
 * to them, and each request gets a new ResponseId.
 */
using System;
using LanreFen.FennoVan.Core.Data;


namespace FennoVan.Communication.Messaging.Services.RequestResponse
{
    [System.Serializable]
    public class RequestPluginControllersEvent : RequestResponseEvent
    {
        public System.Collections.Generic.List<PluginId> RobotPlugins { get; set; } = new System.Collections.Generic.List<PluginId>();

        public System.Collections.Generic.List<PluginId> TurntablePlugins { get; set; } = new System.Collections.Generic.List<PluginId>();

        [Newtonsoft.Json.JsonConstructor]
        public RequestPluginControllersEvent() : base(Guid.NewGuid()) {}
    }
}
