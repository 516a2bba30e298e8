/*
 * Asks for one object to be aligned against a set of constraints, with a flag for
 * single-constraint mode.
 */
using System;
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Data;
using FennoVan.Core.Data.Alignments;
using Newtonsoft.Json;
using System.Linq;

namespace FennoVan.Communication.Messaging.Services.Alignment
{
    [Serializable]
    public class AlignmentRequestedEvent : ServiceEvent
    {
        [JsonConstructor]
        public AlignmentRequestedEvent(BfKey objectToAlign, bool singleConstraint, params AlignmentConstraint[] constraints)
        {
            ObjectToAlign = objectToAlign;
            // Copies the params array into a new list, so edits to the caller's array do not reach
            // it; passing no constraints gives an empty list.
            Constraints = constraints.ToList();
            SingleConstraint = singleConstraint;
        }

        public BfKey ObjectToAlign
        {
            get;
            set;
        }

        public List<AlignmentConstraint> Constraints
        {
            get;
            set;
        }

        public bool SingleConstraint
        {
            get;
            set;
        }
    }
}
