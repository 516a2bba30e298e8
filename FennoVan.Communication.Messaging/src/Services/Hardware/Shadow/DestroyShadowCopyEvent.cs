using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;
using System;

namespace FennoVan.Communication.Messaging.Services.Hardware.Shadow
{
    /// <summary>
    /// Event message for Shadow Destroy Copy
    /// </summary>
    [Serializable]
    public class DestroyShadowCopyEvent : ServiceEvent
    {
        public BfKey ObjId { get; set; }

        /// <summary>
        /// To create an instance of this class
        /// </summary>
        /// <param name="objId">BfKey to destroy shadow copy</param>
        public DestroyShadowCopyEvent(BfKey objId)
        {
            this.ObjId = objId;
        }
    }
}
