/*
 * Business event asking for calibration on one item to be activated or deactivated. Each instance
 * passes the item key and a fresh Guid to its base.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestActivateCalibration : BusinessEvent
    {
        
        public bool Activate { get; set; } = true;

        #region Constructors

        [JsonConstructor]
        public RequestActivateCalibration(BfKey itemId, bool activate = true) : base(itemId, Guid.NewGuid())
        {
            Activate = activate;
        }
        #endregion Constructors
    }
}
