using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;
using System;

namespace FennoVan.Communication.Messaging.Services.Hardware.Shadow
{
    /// <summary>
    /// Event message for Shadow Copy Creation
    /// </summary>
    [Serializable]
    public class CreateShadowCopyEvent : ServiceEvent
    {
        public BfKey ObjId { get; set; }

        /// <summary>
        /// To create an instance of this class
        /// </summary>
        /// <param name="objId">BfKey to create shadow copy</param>
        public CreateShadowCopyEvent(BfKey objId)
        {
            this.ObjId = objId;
        }
    }
}
