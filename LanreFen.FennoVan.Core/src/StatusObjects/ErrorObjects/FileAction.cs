/*
 * Lists the file operations: loading, saving, already open, recovery and preloading.
 */
namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects
{
    public enum FileAction
    {
        Loading,
        Saving,
        AlreadyOpen,
        Recovery,
        Preloading
    }
}
