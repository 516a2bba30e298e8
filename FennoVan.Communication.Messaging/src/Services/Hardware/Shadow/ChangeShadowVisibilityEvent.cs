/*
 * Service event telling listeners to show or hide the shadow of the object with the given key.
 * Both values are set by the constructor but remain publicly settable.
 */
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;
using System;

namespace FennoVan.Communication.Messaging.Services.Hardware.Shadow
{
    [Serializable]
    public class ChangeShadowVisibilityEvent : ServiceEvent
    {
        public BfKey ObjId { get; set; }
        public bool IsVisible { get; set; }

        public ChangeShadowVisibilityEvent(BfKey objId, bool isVisible)
        {
            this.ObjId = objId;
            this.IsVisible = isVisible;
        }
    }
}
