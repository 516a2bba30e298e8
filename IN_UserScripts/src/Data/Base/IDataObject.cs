/*
 * Contract for objects with a settable name and read-only path.
 */
namespace IN_UserScripts.Data.Base
{
    public interface IDataObject
    {
        string Name { get; set; }

        string Path { get; }
    }
}
