using LanreFen.FennoVan.Core.Interfaces.Settings;

namespace FennoVan.Communication.Messaging.Settings
{
    /// <summary>
    /// Settings for import portion of the <see cref="LanreFen.FennoVan.Cad.Library.CadLibraryWindow"/>.
    /// </summary>
    public interface ICadImportSettings : IBaseSettings
    {
        /// <summary>
        /// User library folder, kept separate from the system library folder.
        /// </summary>
        string CadLibraryFolderPath { get; set; }
        string SystemCadLibraryFolderPath { get; set; }
        /// <summary>
        /// Database file used by the CAD import.
        /// </summary>
        string CadImportDbFile { get; set; }

    }
}
