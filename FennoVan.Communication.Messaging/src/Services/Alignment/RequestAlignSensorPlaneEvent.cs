/*
 * Requests aligning a plane on a sensor, optionally against a reference plane; the sensor key
 * becomes ActOnItemId and RequestId stays null.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using FennoVan.Core.Data.Alignments;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Alignment
{
    [Serializable]
    public class RequestAlignSensorPlaneEvent : Messaging.Services.Business.BusinessEvent
    {
        public RequestAlignSensorPlaneEvent(BfKey sensorId, BfKey planeId, BfKey referencePlaneId = null) : base(sensorId)
        {
            PlaneId = planeId;
            // Stays null when no reference plane is given.
            ReferencePlaneId = referencePlaneId;
        }

        public BfKey PlaneId
        {
            get;
            set;
        }

        public BfKey ReferencePlaneId
        {
            get;
            set;
        }
    }
}
