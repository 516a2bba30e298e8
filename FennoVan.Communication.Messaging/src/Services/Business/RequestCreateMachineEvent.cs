/*
 * Requests creating a machine of a given type; the DhTable in Table is optional, is set only
 * through its setter and stays null otherwise.
 */
using System;
using FennoVan.Core.Data.Machines.DhTables;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestCreateMachineEvent : BusinessEvent
    {
        [JsonConstructor]
        public RequestCreateMachineEvent(MachineType machineType) : base(null)
        {
            MachineType = machineType;
        }

        public DhTable Table
        {
            get;
            set;
        }

        public MachineType MachineType
        {
            get;
            set;
        }
    }
}
