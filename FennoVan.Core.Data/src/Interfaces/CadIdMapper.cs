/*
 * Try-style contract that resolves a CAD model, given as a file path or a file object, to an id
 * string.
 */
namespace FennoVan.Core.Data.Interfaces
{
  public enum CadModelType
  {
    FilePath = 0,
    FileObject = 1
  }

  public interface ICadIdMapper
  {
    bool TryResolveCadId(object cadModel, CadModelType type, out string cadId);
  }
}
