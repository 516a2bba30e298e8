/*
 * Hardware-category error keyed by the tool id, which may be omitted as null.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.TrackerErrors
{
    [Serializable]
    public class ToolCompensationMissingError : Error
    {
        public ToolCompensationMissingError(BfKey toolId = null) : base(toolId, Category.Hardware) { }
    }
}
