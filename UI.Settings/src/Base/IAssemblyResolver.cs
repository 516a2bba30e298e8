/*
 * Declares a contract with a single read-write flag, ExitOnError.
 */
namespace UI.Settings.Base
{
    public interface IAssemblyResolver
    {
        bool ExitOnError { get; set; }
    }
}
