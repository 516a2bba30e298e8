/*
 * Requests that the alignment be reset; ResetToOriginalState defaults to true when the constructor
 * is called without an argument.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using FennoVan.Core.Data.Alignments;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Alignment
{
    [Serializable]
    public class AlignmentResetEvent : ServiceEvent
    {
        public AlignmentResetEvent(bool resetToOriginalState = true)
        {
            ResetToOriginalState = resetToOriginalState;
        }

        public bool ResetToOriginalState
        {
            get;
            set;
        }
    }
}
