/*
 * Joint target split into internal, external and combined joint unit sets.
 */
namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface IJointUnitTarget
    {
        IJointUnitSet Internal { get; }
        IJointUnitSet External { get; }
        IJointUnitSet All { get; }
    }
}
