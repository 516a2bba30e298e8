/*
 * Declares one settable Dirty flag that dirt-managed objects expose.
 */
namespace GARSALIA.Data.Framework
{
    public interface IDirtManagement
    {
        bool Dirty { get; set; }
    }
}
