/*
 * Validation record for a motion command that adds a machine key and preview sets;
 * ValidationInfo.TryFindPreviousMotionId searches for this subtype.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using System;
using System.Collections.Generic;

namespace LanreFen.FennoVan.Core.Services.Validation
{
    [Serializable]
    public class MotionValidationInfo : ValidationInfo
    {
        public BfKey MachineId { get; set; }

        public List<PreviewSet> Preview { get; set; } = new List<PreviewSet>();
    }
}
