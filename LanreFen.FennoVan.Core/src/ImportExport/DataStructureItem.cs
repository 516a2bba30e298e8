namespace LanreFen.FennoVan.Core.ImportExport
{
    /// <summary>
    /// One column of an import file: what it holds and where it stands.
    /// </summary>
    public class DataStructureItem
    {
        public string Name { get; set; }
        public int Column { get; set; }
    }
}
