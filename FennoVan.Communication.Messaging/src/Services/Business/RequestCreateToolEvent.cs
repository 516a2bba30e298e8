/*
 * Requests creating a tool on the robot given as ActOnItemId; ToolType and Name start null.
 */
using FennoVan.Core.Data.Cell;
using FennoVan.Core.Data.Tools;
using LanreFen.FennoVan.Core.Data;
using System;
using System.Collections.Generic;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestCreateToolEvent : BusinessEvent
    {
        public RequestCreateToolEvent(BfKey robotId) : base(robotId)
        {
        }

        public Type ToolType
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Each entry pairs an Adapter with an int; the initializer keeps the list non-null unless
        /// a caller assigns null.
        /// </summary>
        public List<Tuple<Adapter, int>> Adapters
        {
            get;
            set;
        } = new List<Tuple<Adapter, int>>();
    }
}
