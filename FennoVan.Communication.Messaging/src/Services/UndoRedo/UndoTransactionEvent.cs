using System;
using FennoVan.Communication.Interfaces;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.UndoRedo
{
[System.Serializable]
public class UndoTransactionEvent
    : DataChannelEvent
{
    /// <summary>
    /// Open defaults to true, so passing only the text starts a group.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    public UndoTransactionEvent (string transactionInfo, bool open = true)
    {
        TransactionInfo = transactionInfo;
        Open = open;
    }

        /// <summary>
        /// TransactionInfo stays null here, as used for closing a group.
        /// </summary>
        public UndoTransactionEvent (bool open)
    {
        Open = open;
    }


        public string TransactionInfo { get; set; }


        /// <summary>
        ///   true, means this is the first Event in a group, false means this is the last one in a group
        /// </summary>
        public bool Open { get; set; }
    }
}
