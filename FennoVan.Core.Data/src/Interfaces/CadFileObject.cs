using System.IO;

using Newtonsoft.Json;

namespace FennoVan.Core.Data.Interfaces
{
  /// <summary>
  /// CAD file held fully in memory as name plus bytes.
  /// </summary>
  public class CadFileObject
  {
    /// <summary>
    /// Used by JSON deserialization; bytes are taken as given.
    /// </summary>
    [JsonConstructor]
    public CadFileObject(string filename, byte[] fileContent)
    {
      FileContent = fileContent;
      FileName    = filename;
    }

    /// <summary>
    /// Reads the whole file at once; missing or unreadable files throw here.
    /// </summary>
    public CadFileObject(string fileName)
    {
      FileContent = File.ReadAllBytes(fileName);
      FileName    = fileName;
    }

    public string FileName { get; }
    public byte[] FileContent { get; }

    /// <summary>
    /// Only the file name part is kept, so any folder in FileName is dropped, and an existing temp
    /// file of that name is overwritten.
    /// </summary>
    public string WriteToTempFile()
    {
      string tempStlPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(FileName)); //Make sure that data source gets identified by extension for advanced cad files types like .x_t

      File.WriteAllBytes(tempStlPath, FileContent);

      return tempStlPath;
    }
  }
}
