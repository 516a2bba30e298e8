/*
 * Choices for how a flow proceeds: continue, abort or cancel.
 */
namespace LanreFen.FennoVan.Core.Framework
{
    public enum ContinuationOption
    {
        Continue,
        Abort,
        Cancel
    }
}
