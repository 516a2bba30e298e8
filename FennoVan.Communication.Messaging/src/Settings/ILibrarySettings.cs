/*
 * Contract holding a single read-write library folder path string.
 */
namespace FennoVan.Communication.Messaging.Settings
{
    public interface ILibrarySettings
    {
        string LibraryFolderPath { get; set; }
    }
}
